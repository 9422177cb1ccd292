/*
 * Checks the grid, text and list views shown for an entity, the column chooser, and the Edit menu
 * commands acting on whichever view is current. NewItem adds an item under the root, cancels its
 * name edit and switches to the wanted view, so each test has an item of its own. Changes are
 * checked in the live control and again after selecting another node and back, when the view is
 * built anew from the store.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using HandyVault.Controls;
using HandyVault.Data;
using HandyVault.Forms;
using Xunit;

namespace HandyVault.Tests
{
	/// <summary>The grid, text and list views, and the Edit menu acting on them.</summary>
	public class ViewTests
	{
		private static VaultEntityNode NewItem(VaultApp app, string view)
		{
			app.Manager.NewEntity(app.Root, "Item");
			var item = (VaultEntityNode)app.Tree.SelectedNode;
			// EndEdit(true) cancels any label edit on the new node, so it keeps its default name.
			item.EndEdit(true);
			app.Manager.SetView(view);
			return item;
		}

		[Fact]
		public void GridKeepsFieldsMasksSecretsAndMakesNamesUnique()
		{
			using (var app = new VaultApp())
			{
				var item = NewItem(app, "Grid");
				var grid = (VaultGridView)app.View;
				grid.Rows.Add("Login", "bob");
				grid.Rows.Add("My Password", "secret");
				grid.Rows.Add("PIN", "1234");
				grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
				// a duplicate name, made unique when its row is left
				grid.Rows.Add("login", "dup");
				grid.CurrentCell = grid.Rows[3].Cells[0];
				grid.CurrentCell = grid.Rows[0].Cells[0];

				// "login" clashes with "Login" whatever the case, so it becomes "login 2".
				Assert.Equal("login 2", grid.Rows[3].Cells[0].Value);
				Assert.Equal("bob", grid.Rows[0].Cells[1].FormattedValue);
				// The My Password and PIN values show one bullet per character, six for "secret"
				// and four for "1234", while Login stays readable.
				Assert.Equal("\u2022\u2022\u2022\u2022\u2022\u2022", grid.Rows[1].Cells[1].FormattedValue);
				Assert.Equal("\u2022\u2022\u2022\u2022", grid.Rows[2].Cells[1].FormattedValue);

				app.Tree.SelectedNode = app.Root;
				app.Tree.SelectedNode = item;

				grid = (VaultGridView)app.View;
				Assert.Equal(new[] { "Login", "login 2", "My Password", "PIN" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells[0].Value).OrderBy(n => n, StringComparer.OrdinalIgnoreCase));
				// The renamed row was stored under its new name.
				Assert.Equal("dup", app.Client.GetAttribute(item.Entity, AttributeType.User, "login 2"));
			}
		}

		[Fact]
		public void GridPastesNewRowsMergesByNameAndFillsValuesDownward()
		{
			using (var app = new VaultApp())
			{
				NewItem(app, "Grid");
				var grid = (VaultGridView)app.View;
				grid.Rows.Add("Login", "bob");

				// onto the new-row placeholder: every line a new row
				grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
				Clipboard.SetText("Url\thttp://x\nlogin: second\n");
				grid.Paste();
				// onto an existing name: lines merge by name
				grid.CurrentCell = grid.Rows[0].Cells[0];
				// On row 0, "Login,carol" replaces Login's value and "Note:a:b" adds a Note row.
				Clipboard.SetText("Login,carol\nNote:a:b");
				grid.Paste();
				// into the value column: values fill down, then new rows
				grid.CurrentCell = grid.Rows[1].Cells[1];
				// From Url's value downward: v1 goes to Url, the empty line is skipped, v2 and v3
				// fill login 2 and Note, and v4 overflows into a new row named Row.
				Clipboard.SetText("v1\n\nv2\nv3\nv4");
				grid.Paste();

				var rows = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value);
				Assert.Equal(new[] { "Login=carol", "Url=v1", "login 2=v2", "Note=v3", "Row=v4" }, rows);

				grid.ClearSelection();
				grid.Rows[0].Cells[0].Selected = true;
				grid.Rows[0].Cells[1].Selected = true;
				grid.Rows[3].Cells[1].Selected = true;
				grid.Copy();
				// Only selected cells are copied, joined by a tab within a row and by
				// Environment.NewLine between rows.
				Assert.Equal("Login\tcarol" + Environment.NewLine + "v3", Clipboard.GetText());
			}
		}

		[Fact]
		public void TextKeepsNotesAndWordWrapPerItemAndMakesAnItemFromTheSelection()
		{
			using (var app = new VaultApp())
			{
				var item = NewItem(app, "Text");
				var text = (VaultTextView)app.View;
				text.Text = "one two three";
				text.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Word Wrap").PerformClick();
				app.Manager.NewEntity(app.Root, "Item");
				app.Manager.SetView("Text");
				// Word wrap belongs to the item: the next new item opens unwrapped, while the
				// first item's wrap and text return when it is reselected.
				Assert.False(((VaultTextView)app.View).WordWrap);

				app.Tree.SelectedNode = item;
				text = (VaultTextView)app.View;
				Assert.True(text.WordWrap);
				Assert.Equal("one two three", text.Text);

				text.Select(4, 4);
				text.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "New Item From Selection").PerformClick();

				var added = (VaultEntityNode)app.Tree.SelectedNode;
				// The selected "two " becomes a new item's text and is cut from the source; the
				// name counts up to (3) since New Item and New Item (2) exist.
				Assert.Equal("New Item (3)", added.Text);
				Assert.Equal("two ", app.Client.GetText(added.Entity));
				Assert.Equal("one three", app.Client.GetText(item.Entity));
			}
		}

		[Fact]
		public void ListShowsChosenColumnsSortsByAColumnKeepsWidthsAndOpensAChild()
		{
			using (var app = new VaultApp())
			{
				var b = app.Client.CreateEntity(app.Root.Entity, "Item", "B", false);
				var a = app.Client.CreateEntity(app.Root.Entity, "Item", "A", false);
				app.Client.SetAttribute(b, AttributeType.User, "Login", "amy");
				app.Client.SetAttribute(a, AttributeType.User, "Login", "zed");
				app.Manager.Refresh(app.Root);
				app.Tree.SelectedNode = app.Child(app.Root, "A");
				// ListColumns is set while another node is selected, so the list built on
				// reselecting the root shows Name, Login and Url.
				app.Client.SetAttribute(app.Root.Entity, AttributeType.Internal, "ListColumns", "Login,Url");
				app.Tree.SelectedNode = app.Root;

				var list = (VaultListView)app.View;
				Func<string[]> names = () => list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
				Assert.Equal(new[] { "Name", "Login", "Url" }, list.Columns.Cast<ColumnHeader>().Select(c => c.Text));
				Assert.Equal(new[] { "A", "B" }, names());
				// Column 1 is Login: amy belongs to B and zed to A, so the first click puts B
				// first and a second click reverses to A, B.
				VaultApp.Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
				Assert.Equal(new[] { "B", "A" }, names());
				VaultApp.Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
				Assert.Equal(new[] { "A", "B" }, names());

				list.Columns[1].Width = 150;
				list.FocusedItem = list.Items[1];
				VaultApp.Call(list, "OnDoubleClick", EventArgs.Empty);

				Assert.Equal("B", app.Tree.SelectedNode.Text);
				// By the time the double-click has opened B, the widths are stored: 100 for
				// untouched columns and 150 for Login, which comes back on reselecting the root.
				Assert.Equal("100,150,100", app.Client.GetAttribute(app.Root.Entity, AttributeType.Internal, "ListWidths"));
				app.Tree.SelectedNode = app.Root;
				Assert.Equal(150, ((VaultListView)app.View).Columns[1].Width);
			}
		}

		[Fact]
		public void EditColumnsMovesNamesBetweenAvailableAndShown()
		{
			using (var form = new ColumnsForm())
			{
				form.AvailableColumns.AddRange(new[] { "Login", "Url", "Pin" });
				form.AddedColumns.Add("Url");
				form.Show();
				var available = VaultApp.Find<ListBox>(form, "availableListBox");
				var added = VaultApp.Find<ListBox>(form, "addedListBox");
				// Url is already added, so only Login and Pin are offered.
				Assert.Equal(new[] { "Login", "Pin" }, available.Items.Cast<string>());

				available.SelectedItem = "Pin";
				VaultApp.Find<Button>(form, "addButton").PerformClick();
				added.SelectedItem = "Url";
				VaultApp.Find<Button>(form, "removeButton").PerformClick();
				VaultApp.Find<Button>(form, "okButton").PerformClick();

				Assert.Equal(new[] { "Pin" }, form.AddedColumns);
				Assert.Equal(new[] { "Login", "Url" }, available.Items.Cast<string>());
			}
		}

		[Fact]
		public void EditMenuActsOnTheCurrentView()
		{
			using (var app = new VaultApp())
			{
				NewItem(app, "Text");
				var text = (VaultTextView)app.View;
				text.Text = "hello";

				// The manager's Edit commands reach the text view: cutting all text empties it,
				// two pastes double it, and Undo and Redo step back and forth over the last paste.
				app.Manager.SelectAll();
				app.Manager.Cut();
				Assert.Equal(string.Empty, text.Text);
				Assert.Equal("hello", Clipboard.GetText());
				app.Manager.Paste();
				app.Manager.Paste();
				Assert.Equal("hellohello", text.Text);
				app.Manager.Undo();
				Assert.Equal("hello", text.Text);
				app.Manager.Redo();
				Assert.Equal("hellohello", text.Text);
				app.Manager.SelectAll();
				// The clipboard is cleared first so Copy's result cannot be left over from the
				// cut.
				Clipboard.Clear();
				app.Manager.Copy();
				Assert.Equal("hellohello", Clipboard.GetText());
			}
		}
	}
}

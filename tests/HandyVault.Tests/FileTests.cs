/*
 * Drives the main window and the password dialog through their menus, controls and managers to
 * check the life of a vault file: window layout kept between runs, a confirmed new password, a
 * root folder for a new file, opening with the right password, closing files one by one, and
 * changing the password. Most tests use VaultApp for a form, manager, client and temporary folder,
 * and its helpers Find, Field and Call to reach controls and members by name.
 */
using System;
using System.Data.SqlServerCe;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HandyVault.Controls;
using HandyVault.Forms;
using HandyVault.Services;
using Xunit;

namespace HandyVault.Tests
{
	/// <summary>Start, new, open, close and change password.</summary>
	public class FileTests
	{
		/// <summary>
		/// Finds a top menu by its exact text, mnemonic ampersand included, then one of its items;
		/// a null item returns the top menu itself, and Single throws on a missing or repeated
		/// text.
		/// </summary>
		private static ToolStripMenuItem Menu(MainForm form, string menu, string item)
		{
			var top = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(i => i.Text == menu);
			return item == null ? top : top.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == item);
		}

		[Fact]
		public void StartRestoresTheWindowAsItWasClosedAndKeepsFileCommandsOffWithoutAFile()
		{
			try
			{
				using (var form = new MainForm())
				{
					Assert.False(Menu(form, "&File", "&Close").Enabled);
					Assert.False(Menu(form, "&View", null).Enabled);
					Assert.True(Menu(form, "&File", "&Open...").Enabled);
					Assert.Equal(new[] { "Folder", "FolderOpen", "Item" }, VaultApp.Find<TreeView>(form, "treeView").ImageList.Images.Keys.Cast<string>());

					// The first form is shown, resized and closed so that the second MainForm must
					// come up at 640 by 480 with the splitter at 222.
					form.Show();
					form.Size = new Size(640, 480);
					VaultApp.Field<SplitContainer>(form, "splitContainer").SplitterDistance = 222;
					form.Close();
				}
				using (var form = new MainForm())
				{
					Assert.Equal(new Size(640, 480), form.Size);
					Assert.Equal(222, VaultApp.Field<SplitContainer>(form, "splitContainer").SplitterDistance);
				}
			}
			finally
			{
				// Settings outlive the form, so they are reset even after a failed assertion,
				// keeping later tests from starting with this layout.
				new Settings().Reset();
			}
		}

		[Fact]
		public void NewFilePasswordMustBeConfirmed()
		{
			using (var form = new PasswordForm())
			{
				form.ShowOldPassword = false;
				form.ShowNewPassword = true;
				form.ShowConfirmPassword = true;
				form.Show();
				VaultApp.Find<TextBox>(form, "newPasswordTextBox").Text = "one";
				VaultApp.Find<TextBox>(form, "confirmPasswordTextBox").Text = "two";
				// With "one" and "two" the OK click must leave DialogResult at None and show the
				// message label; once both boxes hold "one" the same click gives OK.
				VaultApp.Find<Button>(form, "okButton").PerformClick();

				Assert.Equal(DialogResult.None, form.DialogResult);
				Assert.True(VaultApp.Find<Label>(form, "messageLabel").Visible);

				VaultApp.Find<TextBox>(form, "confirmPasswordTextBox").Text = "one";
				VaultApp.Find<Button>(form, "okButton").PerformClick();

				Assert.Equal(DialogResult.OK, form.DialogResult);
				Assert.Equal("one", form.NewPassword);
			}
		}

		[Fact]
		public void NewFileHasARootFolderNamedAfterTheFile()
		{
			using (var app = new VaultApp())
			{
				Assert.Equal("Vault", app.Root.Text);
				Assert.Equal("Folder", app.Root.Entity.TypeName);
				// The root folder takes the file name without its .hvd extension.
				Assert.Equal(Path.Combine(app.Folder, "Vault.hvd"), app.Client.FileName);
			}
		}

		[Fact]
		public void OpenNeedsTheFilePassword()
		{
			using (var app = new VaultApp())
			{
				app.Manager.NewEntity(app.Root, "Folder");
				var filename = app.Client.FileName;

				var wrong = Assert.Throws<SqlCeException>(() => new VaultClient().Open(filename, "nope"));
				Assert.Equal("The specified password does not match the database password.", VaultClient.GetErrorMessage(wrong));

				var client = new VaultClient();
				client.Open(filename, "pw");
				// The reopened file adds a second top-level node beside the one VaultApp made, and
				// the folder created earlier is found under it.
				app.Manager.OpenFile(client);
				Assert.Equal(2, app.Tree.Nodes.Count);
				Assert.Equal("New Folder", app.Child(app.Tree.Nodes[1], "New Folder").Text);
				client.Close();
			}
		}

		[Fact]
		public void CloseRemovesTheSelectedFileSelectsAnotherAndTurnsItsCommandsOffWhenNoneIsLeft()
		{
			using (var app = new VaultApp())
			{
				var close = Menu(app.Form, "&File", "&Close");
				var view = Menu(app.Form, "&View", null);
				var first = app.Root;
				app.Manager.NewEntity(first, "Item");
				var second = new VaultClient();
				second.Create(Path.Combine(app.Folder, "Second.hvd"), "pw");
				app.Manager.OpenFile(second);
				app.Manager.NewEntity((VaultEntityNode)app.Tree.SelectedNode, "Item");

				// an item of the closed file was selected: a node of the other file takes its place
				Assert.True(app.Manager.CloseFile());
				// The remaining file's root takes the selection, and as a folder it shows a
				// VaultListView.
				Assert.Same(first, app.Manager.SelectedFileNode);
				Assert.IsType<VaultListView>(app.View);

				app.Tree.SelectedNode = app.Child(first, "New Item");
				Assert.True(app.Manager.CloseFile());

				// Closing the last file empties the tree and turns off Close and the View menu;
				// GetEntities on the client then throws NullReferenceException.
				Assert.Empty(app.Tree.Nodes);
				Assert.False(close.Enabled);
				Assert.False(view.Enabled);
				Assert.Throws<NullReferenceException>(() => app.Client.GetEntities(null));
			}
		}

		[Fact]
		public void ChangedPasswordIsTheOnlyOneThatOpensTheFile()
		{
			using (var app = new VaultApp())
			{
				app.Client.ChangePassword("pw", "new");
				app.Manager.NewEntity(app.Root, "Item");
				// The item is written after the change, so reopening must refuse "pw" and find it
				// with "new".
				app.Client.Close();

				Assert.Throws<SqlCeException>(() => new VaultClient().Open(app.Client.FileName, "pw"));
				app.Client.Open(app.Client.FileName, "new");
				Assert.Equal("New Item", app.Client.GetEntities(app.Root.Entity).Single().Name);
			}
		}
	}
}

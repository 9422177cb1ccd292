/*
 * Works the tree through the manager and the tree control: which view a selection shows and how a
 * chosen view sticks, default names for new entities, renaming, refreshing after changes made
 * straight to the store, and drag-and-drop moves with edge scrolling. Each test starts from
 * VaultApp's new file, whose Root node is the file's top folder, and mixes manager calls with
 * client calls to check that tree and store agree.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HandyVault.Controls;
using Xunit;

namespace HandyVault.Tests
{
	/// <summary>Browsing, creating, renaming, deleting, moving and refreshing entities in the tree.</summary>
	public class TreeTests
	{
		[Fact]
		public void SelectingEntitiesShowsTheirViewsAndTheChosenViewIsRemembered()
		{
			using (var app = new VaultApp())
			{
				app.Manager.NewEntity(app.Root, "Folder");
				var folder = app.Child(app.Root, "New Folder");
				app.Manager.NewEntity(folder, "Item");
				app.Manager.Refresh(app.Root);
				// The folder node is looked up again after Refresh before its children are
				// inspected.
				folder = app.Child(app.Root, "New Folder");
				// children load when the folder is first expanded
				Assert.Equal(string.Empty, folder.Nodes.Cast<TreeNode>().Single().Text);

				var item = app.Child(folder, "New Item");
				app.Tree.SelectedNode = folder;
				Assert.IsType<VaultListView>(app.View);
				app.Tree.SelectedNode = item;
				Assert.IsType<VaultEntityView>(app.View);

				// Grid replaces the item's entity view; List does not apply to an item, so the
				// grid stays, and reselecting the item after the folder brings the grid back.
				app.Manager.SetView("Grid");
				Assert.IsType<VaultGridView>(app.View);
				app.Manager.SetView("List");
				Assert.IsType<VaultGridView>(app.View);
				app.Tree.SelectedNode = folder;
				app.Tree.SelectedNode = item;
				Assert.IsType<VaultGridView>(app.View);
			}
		}

		[Fact]
		public void NewEntitiesGetUniqueNames()
		{
			using (var app = new VaultApp())
			{
				app.Manager.NewEntity(app.Root, "Item");
				app.Manager.NewEntity(app.Root, "Item");
				app.Manager.NewEntity(app.Root, "Folder");

				// Names come back sorted; the second item gets " (2)", and the newest entity, the
				// folder, is left selected.
				Assert.Equal(new[] { "New Folder", "New Item", "New Item (2)" }, app.Client.GetEntities(app.Root.Entity).Select(e => e.Name));
				Assert.Equal("New Folder", app.Tree.SelectedNode.Text);
			}
		}

		[Fact]
		public void RenamedEntityKeepsItsNameAndACancelledEditChangesNothing()
		{
			using (var app = new VaultApp())
			{
				app.Manager.NewEntity(app.Root, "Item");
				var item = app.Child(app.Root, "New Item");

				app.Manager.RenameEntity(item, new NodeLabelEditEventArgs(item, "Mail"));
				// A null label is what a cancelled edit passes, and it must leave the stored name
				// "Mail" as it is.
				app.Manager.RenameEntity(item, new NodeLabelEditEventArgs(item, null));

				Assert.Equal("Mail", app.Client.GetEntities(app.Root.Entity).Single().Name);
			}
		}

		[Fact]
		public void DeletedFolderTakesEverythingBelowItAndRefreshShowsTheStore()
		{
			using (var app = new VaultApp())
			{
				app.Manager.NewEntity(app.Root, "Folder");
				var folder = app.Child(app.Root, "New Folder");
				app.Manager.NewEntity(folder, "Item");
				var item = app.Child(folder, "New Item");
				app.Client.SetAttribute(item.Entity, Data.AttributeType.User, "Login", "bob");
				// Created through the client only, so only a refresh brings it into the tree.
				app.Client.CreateEntity(app.Root.Entity, "Item", "Added elsewhere", false);

				// a refreshed folder takes the selection from a node below it at any depth
				app.Manager.NewEntity(folder, "Folder");
				app.Manager.NewEntity(app.Child(folder, "New Folder"), "Item");
				app.Tree.SelectedNode = app.Child(app.Child(folder, "New Folder"), "New Item");
				app.Manager.Refresh(folder);
				Assert.Same(folder, app.Tree.SelectedNode);
				Assert.IsType<VaultListView>(app.View);

				// The folder is deleted in the store behind the tree; refreshing the root drops
				// its node, and the Login of the item inside it is gone too.
				app.Client.DeleteEntity(folder.Entity);
				app.Manager.Refresh(app.Root);

				Assert.Equal(new[] { "Added elsewhere" }, app.Root.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Empty(app.Client.GetAttributes(item.Entity, Data.AttributeType.User));
			}
		}

		[Fact]
		public void DroppedEntityMovesIntoAFolderThatMayHoldIt()
		{
			using (var app = new VaultApp())
			{
				app.Manager.NewEntity(app.Root, "Folder");
				var folder = app.Child(app.Root, "New Folder");
				app.Manager.NewEntity(app.Root, "Item");
				var item = app.Child(app.Root, "New Item");
				var moveFolder = new DataObject(folder);
				var moveItem = new DataObject(item);

				// A folder may not be dropped on an item or on itself, while an item may be moved
				// into a folder.
				Assert.Equal(DragDropEffects.None, item.GetDropEffect(moveFolder, DragDropEffects.Move));
				Assert.Equal(DragDropEffects.None, folder.GetDropEffect(moveFolder, DragDropEffects.Move));
				Assert.Equal(DragDropEffects.Move, folder.GetDropEffect(moveItem, DragDropEffects.Move));

				// dragging over the tree's top edge scrolls it until the drag leaves the tree
				var edge = app.Tree.PointToScreen(new System.Drawing.Point(10, 20));
				VaultApp.Call(app.Tree, "OnDragOver", new DragEventArgs(moveItem, 0, edge.X, edge.Y, DragDropEffects.Move, DragDropEffects.None));
				// The private timer of TreeViewEx is read by reflection to see whether scrolling
				// runs.
				var timer = (Timer)typeof(TreeViewEx).GetField("dragScrollTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(app.Tree);
				Assert.True(timer.Enabled);
				VaultApp.Call(app.Tree, "OnDragLeave", EventArgs.Empty);
				Assert.False(timer.Enabled);

				// The drop moves both the tree node and the stored entity, leaving only the folder
				// at the root.
				folder.DragDrop(moveItem, DragDropEffects.Move);

				Assert.Same(folder, item.Parent);
				Assert.Equal("New Item", app.Client.GetEntities(folder.Entity).Single().Name);
				Assert.Equal(new[] { "New Folder" }, app.Client.GetEntities(app.Root.Entity).Select(e => e.Name));
			}
		}
	}
}

/*
 * Tree node for one VaultEntity that hands every user action to VaultManager. TreeViewEx forwards
 * label edits, selection, lazy expansion and drag-and-drop to the overrides here, and each of them
 * calls into Manager. The context menu is built once, then adjusted on each access from the entity
 * type's allowed child types. A drag is accepted only when the dragged node is not this node or
 * one of its ancestors and this entity's type lists the dragged entity's type as a child.
 */
using System;
using System.Windows.Forms;
using HandyVault.Data;
using HandyVault.Services;

namespace HandyVault.Controls
{
	public class VaultEntityNode : TreeViewExNode
	{
		ToolStripMenuItem newEntityMenuItem;
		ToolStripMenuItem importMenuItem;
		ToolStripMenuItem importTextMenuItem;
		ToolStripMenuItem importCsvMenuItem;
		ToolStripMenuItem importFolderMenuItem;
		ToolStripMenuItem exportMenuItem;
		ToolStripMenuItem exportCsvMenuItem;
		ToolStripMenuItem exportXmlMenuItem;
		ToolStripMenuItem renameEntityMenuItem;
		ToolStripMenuItem deleteEntityMenuItem;
		ToolStripSeparator inputMapsSeparator;
		ToolStripMenuItem inputMapsMenuItem;
		ToolStripMenuItem refreshMenuItem;

		public VaultEntityNode(VaultManager manager, VaultClient client, VaultEntity entity)
		{
			Manager = manager;
			Client = client;
			Entity = entity;
			// Sets Text and image keys as soon as the node is created, before it is added to a
			// tree.
			Refresh();
		}

		public VaultManager Manager { get; private set; }

		public VaultClient Client { get; private set; }

		public VaultEntity Entity { get; private set; }

		/// <summary>
		/// Builds the menu on first access only. Later calls reuse the same items but redo the
		/// enabling and the New submenu.
		/// </summary>
		public override ContextMenuStrip ContextMenuStrip
		{
			get
			{
				if (base.ContextMenuStrip == null)
				{
					base.ContextMenuStrip = new ContextMenuStrip();
					newEntityMenuItem = new ToolStripMenuItem();
					newEntityMenuItem.Text = "New";
					importCsvMenuItem = new ToolStripMenuItem();
					importCsvMenuItem.Text = "CSV File";
					importCsvMenuItem.Click += new EventHandler(importCsvMenuItem_Click);
					importTextMenuItem = new ToolStripMenuItem();
					// Some items get a Name so that VaultFileNode can find and remove them by key;
					// items without a Name cannot be removed that way.
					importTextMenuItem.Name = "Text File";
					importTextMenuItem.Text = "Text File";
					importTextMenuItem.Click += new EventHandler(importTextMenuItem_Click);
					importFolderMenuItem = new ToolStripMenuItem();
					importFolderMenuItem.Text = "File Folder";
					importFolderMenuItem.Click += new EventHandler(importFolderMenuItem_Click);
					importMenuItem = new ToolStripMenuItem();
					importMenuItem.Name = "Import";
					importMenuItem.Text = "Import";
					importMenuItem.DropDownItems.AddRange(new ToolStripItem[] { importCsvMenuItem, importTextMenuItem, importFolderMenuItem });
					exportCsvMenuItem = new ToolStripMenuItem();
					exportCsvMenuItem.Text = "CSV File";
					exportCsvMenuItem.Click += new EventHandler(exportCsvMenuItem_Click);
					exportXmlMenuItem = new ToolStripMenuItem();
					exportXmlMenuItem.Text = "XML File";
					exportXmlMenuItem.Click += new EventHandler(exportXmlMenuItem_Click);
					exportMenuItem = new ToolStripMenuItem();
					exportMenuItem.Text = "Export";
					exportMenuItem.DropDownItems.AddRange(new ToolStripItem[] { exportCsvMenuItem, exportXmlMenuItem });
					renameEntityMenuItem = new ToolStripMenuItem();
					renameEntityMenuItem.Text = "Rename";
					renameEntityMenuItem.Click += new EventHandler(renameEntityMenuItem_Click);
					deleteEntityMenuItem = new ToolStripMenuItem();
					deleteEntityMenuItem.Name = "Delete";
					deleteEntityMenuItem.Text = "Delete";
					deleteEntityMenuItem.Click += new EventHandler(deleteEntityMenuItem_Click);
					inputMapsSeparator = new ToolStripSeparator();
					inputMapsSeparator.Name = "Input Maps Separator";
					inputMapsMenuItem = new ToolStripMenuItem();
					inputMapsMenuItem.Name = "Input Maps";
					inputMapsMenuItem.Text = "Input Maps";
					inputMapsMenuItem.Click += new EventHandler(inputMapsMenuItem_Click);
					refreshMenuItem = new ToolStripMenuItem();
					refreshMenuItem.Text = "Refresh";
					refreshMenuItem.Click += new EventHandler(refreshMenuItem_Click);
					base.ContextMenuStrip.Items.AddRange(new ToolStripItem[]
					{
						newEntityMenuItem,
						new ToolStripSeparator(),
						importMenuItem,
						exportMenuItem,
						new ToolStripSeparator(),
						renameEntityMenuItem,
						deleteEntityMenuItem,
						inputMapsSeparator,
						inputMapsMenuItem,
						new ToolStripSeparator(),
						refreshMenuItem
					});
				}
				// Import and Export start disabled on every access and are turned on again only if
				// a child type is a folder.
				importMenuItem.Enabled = false;
				exportMenuItem.Enabled = false;
				VaultEntityType entityType = Client.GetEntityType(Entity);
				// A null or empty Children list means this entity can hold nothing, so New is
				// disabled in the else branch.
				if (entityType.Children != null && entityType.Children.Count > 0)
				{
					// Cleared first so that repeated menu openings do not stack duplicate type
					// entries.
					newEntityMenuItem.DropDownItems.Clear();
					foreach (string type in entityType.Children)
					{
						ToolStripMenuItem newMenuItem = new ToolStripMenuItem();
						newMenuItem.Text = type;
						newMenuItem.Click += new EventHandler(newEntityMenuItem_Click);
						newEntityMenuItem.DropDownItems.Add(newMenuItem);
						// The match ignores case, so "Folder" and "FOLDER" both enable Import and
						// Export.
						if (type.ToLower() == "folder")
						{
							importMenuItem.Enabled = true;
							exportMenuItem.Enabled = true;
						}
					}
				}
				else
				{
					newEntityMenuItem.Enabled = false;
				}
				return base.ContextMenuStrip;
			}
		}

		#region Context Menu Event Methods
		void newEntityMenuItem_Click(object sender, EventArgs e)
		{
			// Each New submenu item's Text was set to a child type name, so the clicked item's
			// text names the type to create.
			string typeName = ((ToolStripMenuItem)sender).Text;
			Manager.NewEntity(this, typeName);
		}

		void importCsvMenuItem_Click(object sender, EventArgs e)
		{
			Manager.ImportCsvFile(this);
		}

		void importTextMenuItem_Click(object sender, EventArgs e)
		{
			Manager.ImportTextFile(this);
		}

		void importFolderMenuItem_Click(object sender, EventArgs e)
		{
			Manager.ImportFolder(this);
		}

		void exportXmlMenuItem_Click(object sender, EventArgs e)
		{
			Manager.ExportXmlFile(this);
		}

		void exportCsvMenuItem_Click(object sender, EventArgs e)
		{
			Manager.ExportCsvFile(this);
		}

		void renameEntityMenuItem_Click(object sender, EventArgs e)
		{
			// Starts in-place editing; the new label comes back through AfterLabelEdit, which
			// passes it to Manager.RenameEntity.
			BeginEdit();
		}

		void deleteEntityMenuItem_Click(object sender, EventArgs e)
		{
			Manager.DeleteEntity(this);
		}

		void inputMapsMenuItem_Click(object sender, EventArgs e)
		{
			Manager.EditInputMaps(this);
		}

		void refreshMenuItem_Click(object sender, EventArgs e)
		{
			Manager.Refresh(this);
		}
		#endregion

		#region TreeViewExNode Overrides
		/// <summary>
		/// Nodes can only be moved by dragging, never copied.
		/// </summary>
		public override DragDropEffects AllowedEffects { get { return DragDropEffects.Move; } }

		public override void AddChildNodes(TreeViewCancelEventArgs e)
		{
			// Called by TreeViewEx once, when the placeholder child is removed on first expansion.
			Manager.AddChildNodes(this);
		}

		public override void AfterLabelEdit(NodeLabelEditEventArgs e)
		{
			Manager.RenameEntity(this, e);
		}

		public override void AfterSelect(TreeViewEventArgs e)
		{
			Manager.SetContext(this);
		}

		public override void BeforeSelect(TreeViewCancelEventArgs e)
		{
			// Runs on the node about to be selected; if the manager cannot clear the current
			// context, the selection change is cancelled and the old node stays selected.
			e.Cancel = !Manager.ClearContext();
		}

		public override void DragDrop(IDataObject data, DragDropEffects allowedEffects)
		{
			if (data.GetDataPresent(typeof(VaultEntityNode)))
			{
				VaultEntityNode node = (VaultEntityNode)data.GetData(typeof(VaultEntityNode));
				// The Move and ancestor checks are repeated at drop time. The child-type check is
				// done only in GetDropEffect during drag-over.
				if ((allowedEffects & DragDropEffects.Move) == DragDropEffects.Move && !node.IsAncestorOf(this))
					Manager.MoveEntity(node, this);
			}
		}

		public override object GetDragData()
		{
			// The node itself is the drag payload, which is why both drop methods read it back by
			// the VaultEntityNode type.
			return this;
		}

		public override DragDropEffects GetDropEffect(IDataObject data, DragDropEffects allowedEffects)
		{
			if (data.GetDataPresent(typeof(VaultEntityNode)))
			{
				VaultEntityNode node = (VaultEntityNode)data.GetData(typeof(VaultEntityNode));
				if ((allowedEffects & DragDropEffects.Move) == DragDropEffects.Move && !node.IsAncestorOf(this))
				{
					VaultEntityType entityType = Client.GetEntityType(Entity);
					// For example, if this entity's type lists "Folder" among its children, a
					// dragged entity whose TypeName is "Folder" gets Move; any other type gets
					// None.
					if (entityType.Children.Contains(node.Entity.TypeName))
						return DragDropEffects.Move;
				}
			}
			return DragDropEffects.None;
		}

		public override void Refresh()
		{
			VaultEntityType entityType = Client.GetEntityType(Entity);
			Text = Entity.Name;
			ImageKey = entityType.ImageKey;
			SelectedImageKey = entityType.SelectedImageKey;
		}
		#endregion
	}
}

/*
 * Lists the child entities of one entity in details view, one row per child. The first column is
 * always the name; further columns are the user attributes named in the entity's internal
 * "ListColumns" attribute, with widths from "ListWidths". The context menu opens ColumnsForm to
 * change that list, stores it and reloads through SetContext. The control is its own sorter:
 * clicking a header sorts by that column and toggles direction on repeat clicks. UpdateContext
 * writes the current column names and widths back.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using RenteTo.Common;
using System.Windows.Forms;
using HandyVault.Data;
using HandyVault.Forms;
using HandyVault.Services;

namespace HandyVault.Controls
{
	public class VaultListView : ListView, IEntityView, IComparer
	{
		private ToolStripMenuItem columnsMenuItem;
		private VaultClient client;
		private VaultEntity entity;
		private VaultManager manager;
		/// <summary>
		/// Index of the column the items are sorted by; SetContext resets it to the name column.
		/// </summary>
		private int sortColumn;

		public VaultClient Client
		{
			get { return client; }
		}
		public VaultEntity Entity
		{
			get { return entity; }
		}

		public VaultListView(VaultClient client)
		{
			this.client = client;

			this.columnsMenuItem = new ToolStripMenuItem();
			this.columnsMenuItem.Text = "Edit Columns";
			this.columnsMenuItem.Click += new EventHandler(columnsMenuItem_Click);

			this.ContextMenuStrip = new ContextMenuStrip();
			this.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { columnsMenuItem });

			this.FullRowSelect = true;
			this.ListViewItemSorter = this;
			this.View = View.Details;
		}

		private void columnsMenuItem_Click(object sender, EventArgs e)
		{
			// The current column list comes from the stored internal attribute, and every
			// attribute name known for the entity is offered as available.
			DelimitedStringCollection dsc = new DelimitedStringCollection(Client.GetAttribute(entity, AttributeType.Internal, "ListColumns"));
			ColumnsForm form = new ColumnsForm();
			form.AvailableColumns.AddRange(Client.GetAttributeNames(entity));
			form.AddedColumns.AddRange(dsc.ToArray());
			// Only a confirmed dialog saves the new list and rebuilds the view; cancelling leaves
			// both unchanged.
			if (form.ShowDialog() == DialogResult.OK)
			{
				dsc.Clear();
				dsc.AddRange(form.AddedColumns.ToArray());
				Client.SetAttribute(entity, AttributeType.Internal, "ListColumns", dsc.ToString());
				SetContext(entity);
			}
		}

		protected override void OnDoubleClick(EventArgs e)
		{
            if (this.FocusedItem != null)
            {
                // Each item's Tag holds the child entity set by SetContext.
                VaultEntity entity = (VaultEntity) this.FocusedItem.Tag;
                manager.SelectEntity(entity);
            }
            base.OnDoubleClick(e);
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			// A repeat click on the sorted column flips the direction; a new column always starts
			// ascending.
			if (e.Column == sortColumn)
			{
				if (this.Sorting == SortOrder.Ascending)
					this.Sorting = SortOrder.Descending;
				else
					this.Sorting = SortOrder.Ascending;
			}
			else
			{
				sortColumn = e.Column;
				this.Sorting = SortOrder.Ascending;
			}

			this.Sort();
			base.OnColumnClick(e);
		}

		public ImageList ImageList
		{
			get { return this.SmallImageList; }
			set { this.SmallImageList = value; }
		}

		public VaultManager Manager
		{
			get { return manager; }
			set { manager = value; }
		}

		/// <summary>
		/// Clipboard, undo and selection commands have no effect in this view.
		/// </summary>
		public void Copy()
		{
		}

		public void Cut()
		{
		}

		public void Paste()
		{
		}

		public void Redo()
		{
		}
		public void SelectAll()
		{
		}

		public void SetContext(VaultEntity entity)
		{
			this.entity = entity;

			// Clear removes columns as well as items, so the column set is rebuilt from the stored
			// attributes each time.
			this.Clear();

			NameValueCollection att = Client.GetAttributes(entity, AttributeType.Internal);
			DelimitedStringCollection cols = new DelimitedStringCollection(att["ListColumns"]);
			DelimitedStringCollection colWidths = new DelimitedStringCollection(att["ListWidths"]);

			this.Columns.Add("Name", 100);
			foreach (string k in cols)
				this.Columns.Add(k, 100);

			// Widths are applied by position and stop at the shorter list, so extra stored widths
			// are ignored and extra columns keep 100.
			for (int i = 0; i < colWidths.Count && i < Columns.Count; i++)
				Columns[i].Width = colWidths[i].ToInt32(100);

			// BeginUpdate and EndUpdate suppress repainting while all children are added.
			this.BeginUpdate();

			foreach (VaultEntity child in Client.GetEntities(entity))
			{
				VaultEntityType entityType = Client.GetEntityType(child);
				ListViewItem item = new ListViewItem();
				item.Tag = child;
				item.Text = child.Name;
				item.ImageKey = entityType.ImageKey;

				NameValueCollection childAttributes = Client.GetAttributes(child, AttributeType.User);
				// Sub-items follow the same order as the columns, so sub-item i is shown under
				// column i.
				foreach (string k in cols)
				{
					item.SubItems.Add(childAttributes[k]);
				}

				this.Items.Add(item);
			}

			this.EndUpdate();

			sortColumn = 0;
			this.Sorting = SortOrder.Ascending;
			this.Sort();
		}
		public void Undo()
		{
		}
		public bool UpdateContext()
		{
			DelimitedStringCollection cols = new DelimitedStringCollection();
			DelimitedStringCollection colWidths = new DelimitedStringCollection();
			foreach (ColumnHeader column in this.Columns)
			{
				// Column 0 is the fixed name column, so it is left out of "ListColumns" while its
				// width is stored first; this keeps the width list one entry longer, as SetContext
				// expects.
				if (column.Index > 0) cols.Add(column.Text);
				colWidths.Add(column.Width.ToString());
			}

			// The existing internal attributes are read first and written back with only these two
			// keys changed, so other internal settings are kept.
			NameValueCollection att = Client.GetAttributes(entity, AttributeType.Internal);
			att["ListColumns"] = cols.ToString();
			att["ListWidths"] = colWidths.ToString();
			Client.UpdateAttributes(entity, AttributeType.Internal, att);

			return true;
		}
		public void UpdateFonts()
		{
			this.Font = manager.ListViewFont;
		}
		public int Compare(Object x, Object y)
		{
			// Guards against a sort column that no longer exists after columns were removed.
			if (sortColumn >= this.Columns.Count)
				sortColumn = 0;

			ListViewItem xItem = (ListViewItem)x;
			ListViewItem yItem = (ListViewItem)y;
			string xText = xItem.SubItems[sortColumn].Text;
			string yText = yItem.SubItems[sortColumn].Text;

			int result = CustomSorter.Compare(xText, yText);

			// Descending order negates the comparison; with no sort order all items compare equal.
			if (this.Sorting == SortOrder.Ascending)
				return result;
			else if (this.Sorting == SortOrder.Descending)
				return -result;
			else
				return 0;
		}

		bool IEntityView.Visible
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}
	}
}

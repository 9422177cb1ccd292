/*
 * Shows and edits an entity's text body in a rich text box. SetContext loads the text and the
 * entity's internal "WordWrap" setting, and UpdateContext writes both back. The context menu can
 * turn the selected text into a new entity through the manager and toggle word wrap. Clicked links
 * open through the manager, and the IEntityView edit commands forward to the RichTextBox methods
 * of the same names.
 */
using System;
using System.Windows.Forms;
using RenteTo.Common;
using HandyVault.Data;
using HandyVault.Services;

namespace HandyVault.Controls
{
	public class VaultTextView : RichTextBox, IEntityView
	{
		private ToolStripMenuItem newEntityMenuItem;
		private ToolStripMenuItem wordWrapMenuItem;
		private VaultClient client;
		private VaultEntity entity;
		private ImageList imageList;
		private VaultManager manager;

		public VaultClient Client
		{
			get { return client; }
		}

		public VaultEntity Entity
		{
			get { return entity; }
		}

		public VaultTextView(VaultClient client)
		{
			this.client = client;

			this.newEntityMenuItem = new ToolStripMenuItem();
			this.newEntityMenuItem.Text = "New Item From Selection";
			this.newEntityMenuItem.Click += new EventHandler(newEntityMenuItem_Click);

			this.wordWrapMenuItem = new ToolStripMenuItem();
			this.wordWrapMenuItem.Text = "Word Wrap";
			this.wordWrapMenuItem.Click += new EventHandler(wordWrapMenuItem_Click);

			this.ContextMenuStrip = new ContextMenuStrip();
			this.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { newEntityMenuItem, new ToolStripSeparator(), wordWrapMenuItem });

			this.AutoWordSelection = false;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.HideSelection = false;
			this.ScrollBars = RichTextBoxScrollBars.Both;
			this.Text = "";
			this.WordWrap = false;
		}

		private void newEntityMenuItem_Click(object sender, EventArgs e)
		{
			// The selection is removed from this text before the manager creates the new entity
			// from it.
			string text = this.SelectedText;
			this.SelectedText = string.Empty;
			manager.NewEntity(this, text);
		}
		private void wordWrapMenuItem_Click(object sender, EventArgs e)
		{
			this.wordWrapMenuItem.Checked = !this.wordWrapMenuItem.Checked;
			this.WordWrap = this.wordWrapMenuItem.Checked;
		}
		protected override void OnLinkClicked(LinkClickedEventArgs e)
		{
			manager.OpenInternetExplorer(e.LinkText);
			base.OnLinkClicked(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Refreshed on every mouse press, so the menu item is enabled only when text is
			// selected.
			newEntityMenuItem.Enabled = (this.SelectionLength > 0);
			base.OnMouseDown(e);
		}
		public ImageList ImageList
		{
			get { return imageList; }
			set { imageList = value; }
		}
		public VaultManager Manager
		{
			get { return manager; }
			set { manager = value; }
		}
		public void Paste()
		{
			// Pastes only the plain-text clipboard format.
			base.Paste(DataFormats.GetFormat(DataFormats.Text));
		}
		public void SetContext(VaultEntity entity)
		{
			this.entity = entity;

			this.WordWrap = Client.GetAttribute(entity, AttributeType.Internal, "WordWrap").ToBoolean();
			// The menu check mark is synced to the stored setting so the toggle starts in the
			// right state.
			this.wordWrapMenuItem.Checked = this.WordWrap;

			this.Enabled = true;
			this.Text = Client.GetText(entity);
		}
		public bool UpdateContext()
		{
			// The word-wrap setting is saved alongside the text, so the view reopens with the same
			// wrapping.
			Client.SetAttribute(entity, AttributeType.Internal, "WordWrap", this.WordWrap.ToString());
			Client.UpdateText(entity, this.Text);
			return true;
		}

		public void UpdateFonts()
		{
			this.Font = manager.TextViewFont;
		}

		bool IEntityView.Visible
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}

		void IEntityView.Copy()
		{
			this.Copy();
		}
		void IEntityView.Cut()
		{
			this.Cut();
		}
		void IEntityView.Redo()
		{
			this.Redo();
		}
		void IEntityView.SelectAll()
		{
			this.SelectAll();
		}
		void IEntityView.Undo()
		{
			this.Undo();
		}
	}
}

/*
 * Shows an entity in two stacked panes, a grid above and a text view below, that share one client,
 * manager and image list. Edit commands go to whichever pane has focus, and nothing happens if
 * neither has it. Context and font changes are passed to both panes.
 */
using System.Windows.Forms;
using HandyVault.Data;
using HandyVault.Services;

namespace HandyVault.Controls
{
	public class VaultEntityView : SplitContainer, IEntityView
	{
		VaultGridView gridView;
		VaultTextView textView;

		public VaultEntityView(VaultClient client)
		{
			// Horizontal orientation puts the splitter across the control, so Panel1 sits above
			// Panel2.
			Orientation = Orientation.Horizontal;

			gridView = new VaultGridView(client);
			gridView.Dock = DockStyle.Fill;
			Panel1.Controls.Add(gridView);

			textView = new VaultTextView(client);
			textView.Dock = DockStyle.Fill;
			Panel2.Controls.Add(textView);
		}

		public ImageList ImageList
		{
			// Reads from the grid only; the setter keeps both panes on the same list.
			get { return gridView.ImageList; }
			set
			{
				gridView.ImageList = value;
				textView.ImageList = value;
			}
		}

		public VaultManager Manager
		{
			get { return gridView.Manager; }
			set
			{
				gridView.Manager = value;
				textView.Manager = value;
			}
		}

		public void Copy()
		{
			if (gridView.Focused)
				gridView.Copy();
			else if (textView.Focused)
				textView.Copy();
		}

		public void Cut()
		{
			if (gridView.Focused)
				gridView.Cut();
			else if (textView.Focused)
				textView.Cut();
		}

		public void Paste()
		{
			if (gridView.Focused)
				gridView.Paste();
			else if (textView.Focused)
				textView.Paste();
		}

		public void Redo()
		{
			if (gridView.Focused)
				gridView.Redo();
			else if (textView.Focused)
				textView.Redo();
		}

		public void SelectAll()
		{
			if (gridView.Focused)
				gridView.SelectAll();
			else if (textView.Focused)
				textView.SelectAll();
		}

		public void SetContext(VaultEntity entity)
		{
			gridView.SetContext(entity);
			textView.SetContext(entity);
		}

		public void Undo()
		{
			if (gridView.Focused)
				gridView.Undo();
			else if (textView.Focused)
				textView.Undo();
		}

		/// <summary>
		/// The &amp;&amp; stops early: if the grid update returns false, the text view is not
		/// updated and the result is false.
		/// </summary>
		public bool UpdateContext()
		{
			if (gridView.UpdateContext() && textView.UpdateContext())
				return true;
			else
				return false;
		}

		public void UpdateFonts()
		{
			gridView.UpdateFonts();
			textView.UpdateFonts();
		}

		#region IEntityView Members
		/// <summary>
		/// Explicit implementation that passes straight through to Control.Visible.
		/// </summary>
		bool IEntityView.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}
		#endregion
	}
}

using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace HandyVault.Controls
{
	/// <summary>
	/// This control contains a custom TreeView control for the Handy Vault
	/// project.
	/// Has the ability to make and receive drag and drop events
	/// </summary>
	public class TreeViewEx : TreeView
	{
		const int WM_VSCROLL = 0x115;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern void SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		TreeViewExNode dragNode;
		Rectangle dragBox;
		Timer dragScrollTimer;
		int dragScrollDirection;

		public TreeViewEx()
		{
			dragScrollTimer = new Timer();
			dragScrollTimer.Tick += new EventHandler(dragScrollTimer_Tick);
		}

		/// <summary>
		/// Each tick scrolls one line; wParam 0 scrolls up and 1 scrolls down.
		/// </summary>
		void dragScrollTimer_Tick(object sender, EventArgs e)
		{
			SendMessage(Handle, WM_VSCROLL, dragScrollDirection, 0);
		}

		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			TreeViewExNode node = e.Node as TreeViewExNode;
			if (node != null)
				node.AfterLabelEdit(e);
			base.OnAfterLabelEdit(e);
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			TreeViewExNode node = e.Node as TreeViewExNode;
			if (node != null)
				node.AfterSelect(e);
			base.OnAfterSelect(e);
		}

		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			TreeViewExNode node = e.Node as TreeViewExNode;
			if (node != null)
				node.BeforeSelect(e);
			base.OnBeforeSelect(e);
		}

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			TreeViewExNode node = e.Node as TreeViewExNode;
			// Only a node still holding just the empty placeholder loads children, so each node
			// loads once until the placeholder is put back.
			if (node != null && node.Nodes.Count == 1 && node.Nodes[0].Text.Length == 0)
			{
				node.Nodes.Clear();
				node.AddChildNodes(e);
			}
			base.OnBeforeExpand(e);
		}

		/// <summary>
		/// Fired when the mouse is dragged over the tree.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			Point point = PointToClient(new Point(e.X, e.Y));
			TreeViewExNode node = GetNodeAt(point.X, point.Y) as TreeViewExNode;
			if (node != null)
				e.Effect = node.GetDropEffect(e.Data, e.AllowedEffect);
			else
				e.Effect = DragDropEffects.None;
			// Handle scrolling the tree.
			if (point.Y > 0 && point.Y < 100)
			{
				dragScrollDirection = 0;	// Scroll up.
				dragScrollTimer.Interval = point.Y;
				dragScrollTimer.Enabled = true;
			}
			else if (point.Y > Height - 100 && point.Y < Height)
			{
				dragScrollDirection = 1;	// Scroll down.
				// Distance from the bottom edge; with Height 400 and Y 390 the interval is 10 ms.
				dragScrollTimer.Interval = -(point.Y - Height);
				dragScrollTimer.Enabled = true;
			}
			else
			{
				// Outside both bands, scrolling stops.
				dragScrollTimer.Enabled = false;
			}
			base.OnDragOver(e);
		}

		/// <summary>
		/// Fired when an item is dropped on the tree.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			Point point = PointToClient(new Point(e.X, e.Y));
			TreeViewExNode node = GetNodeAt(point.X, point.Y) as TreeViewExNode;
			// Scrolling stops on drop, since no further drag-over arrives to stop it.
			dragScrollTimer.Enabled = false;
			if (node != null)
				node.DragDrop(e.Data, e.AllowedEffect);
			base.OnDragDrop(e);
		}

		/// <summary>
		/// Fired when a drag leaves the tree or is cancelled over it; scrolling stops, since no
		/// further drag-over arrives to stop it.
		/// </summary>
		protected override void OnDragLeave(EventArgs e)
		{
			dragScrollTimer.Enabled = false;
			base.OnDragLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Remembers the pressed node so a later move can start dragging it.
			dragNode = GetNodeAt(e.X, e.Y) as TreeViewExNode;
			if (dragNode == null)
			{
				// An empty box blocks dragging when the press was not on a node.
				dragBox = Rectangle.Empty;
			}
			else
			{
				Size dragSize = SystemInformation.DragSize;
				Point dragPoint = new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2));
				dragBox = new Rectangle(dragPoint, dragSize);		// creates a drag threshold rectangle centred on the mouse
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// If the left mouse button is pressed while moving outside the drag box then start dragging the node.
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left && dragBox != Rectangle.Empty && !dragBox.Contains(e.X, e.Y) && dragNode != null && dragNode.AllowedEffects != DragDropEffects.None)
				DoDragDrop(dragNode.GetDragData(), dragNode.AllowedEffects);
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Clearing state here keeps a later move without a fresh press from dragging a stale
			// node.
			dragNode = null;
			dragBox = Rectangle.Empty;
			dragScrollTimer.Enabled = false;
			base.OnMouseUp(e);
		}
	}
}

/*
 * Base for nodes that load their children only when first expanded. The constructor adds one
 * empty-text child so the expand glyph shows; TreeViewEx.OnBeforeExpand sees that lone
 * placeholder, clears it and calls AddChildNodes.
 */
using System.Windows.Forms;

namespace HandyVault.Controls
{
	public abstract class TreeViewExNode : TreeNode
	{
		public TreeViewExNode()
		{
			Nodes.Add(string.Empty);
		}

		public abstract DragDropEffects AllowedEffects { get; }

		public abstract void AddChildNodes(TreeViewCancelEventArgs e);

		public abstract void AfterLabelEdit(NodeLabelEditEventArgs e);

		public abstract void AfterSelect(TreeViewEventArgs e);

		public abstract void BeforeSelect(TreeViewCancelEventArgs e);

		public abstract void DragDrop(IDataObject data, DragDropEffects allowedEffects);

		public abstract object GetDragData();

		public abstract DragDropEffects GetDropEffect(IDataObject data, DragDropEffects allowedEffects);

		public abstract void Refresh();

		/// <summary>
		/// Drops the placeholder first, so the first real child is not shown beside an empty entry.
		/// </summary>
		public void AddNode(TreeNode node)
		{
			if (Nodes.Count == 1 && Nodes[0].Text == string.Empty)
				Nodes.Clear();
			Nodes.Add(node);
		}

		/// <summary>
		/// Walks up the Parent chain; a node counts as its own ancestor, so it cannot be dropped
		/// onto itself.
		/// </summary>
		public bool IsAncestorOf(TreeNode node)
		{
			while (node != null)
			{
				if (node == this)
					return true;
				node = node.Parent;
			}
			return false;
		}
	}
}

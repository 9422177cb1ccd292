/*
 * Tree control with drag-and-drop and label editing enabled that acts as its own node sorter,
 * ordering nodes by their text through CustomSorter.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace HandyVault.Controls
{
	public class VaultTreeView : TreeViewEx, IComparer
	{
		private VaultManager manager;

		public VaultManager Manager
		{
			get { return this.manager; }
			set { this.manager = value; }
		}

		public VaultTreeView()
		{
			this.AllowDrop = true;
			this.LabelEdit = true;
			this.HideSelection = false;
			this.TreeViewNodeSorter = this;
		}
		public int Compare(Object x, Object y)
		{
			TreeNode xNode = (TreeNode)x;
			TreeNode yNode = (TreeNode)y;
			string xText = xNode.Text;
			string yText = yNode.Text;

			return CustomSorter.Compare(xText, yText);
		}
	}
}

/*
 * Root tree node for an opened vault, built on the client's root entity. Its menu is the base menu
 * with Delete, Import > Text File and the Input Maps entries removed.
 */
using System.Windows.Forms;
using HandyVault.Services;

namespace HandyVault.Controls
{
	public class VaultFileNode : VaultEntityNode
	{
		ContextMenuStrip contextMenuStrip;

		public VaultFileNode(VaultManager manager, VaultClient client)
			: base(manager, client, client.GetRootEntity())
		{
			Refresh();
		}

		public override ContextMenuStrip ContextMenuStrip
		{
			get
			{
				// The trimmed strip is kept in a field so the removals run once; later calls
				// return it without going back through the base getter.
				if (contextMenuStrip == null)
				{
					contextMenuStrip = base.ContextMenuStrip;
					contextMenuStrip.Items.RemoveByKey("Delete");
					ToolStripMenuItem importMenu = (ToolStripMenuItem)contextMenuStrip.Items.Find("Import", false)[0];
					importMenu.DropDownItems.RemoveByKey("Text File");
					contextMenuStrip.Items.RemoveByKey("Input Maps Separator");
					contextMenuStrip.Items.RemoveByKey("Input Maps");
				}
				return contextMenuStrip;
			}
		}
	}
}

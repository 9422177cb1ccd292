using System.IO;
using System.Linq;
using System.Windows.Forms;
using HandyVault.Controls;
using HandyVault.Data;
using Xunit;

namespace HandyVault.Tests
{
	public class ProgramTests
	{
		[Fact]
		public void SelectingEntitiesShowsTheirViewsAndTheChosenViewIsRemembered()
		{
			using (var app = new VaultApp())
			{
				Assert.Equal("Vault", app.Root.Text);
				app.Tree.SelectedNode = app.Root;
				Assert.IsType<VaultListView>(app.View);

				app.Manager.NewEntity(app.Root, "Item");
				var item = app.Child(app.Root, "New Item");
				Assert.Same(item, app.Tree.SelectedNode);
				Assert.IsType<VaultEntityView>(app.View);

				app.Manager.SetView("Grid");
				Assert.IsType<VaultGridView>(app.View);
				app.Tree.SelectedNode = app.Root;
				app.Tree.SelectedNode = item;
				Assert.IsType<VaultGridView>(app.View);
			}
		}
	}
}

/*
 * Runs the manager's private import and export routines, called by name through VaultApp.Call, on
 * files written into the test's temporary folder. Imports are checked through the tree nodes and
 * stored attributes they produce; exports through the written CSV lines or the parsed XML. Names
 * lists a node's children as sorted "text:type" pairs, so results do not depend on insertion
 * order.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using HandyVault.Controls;
using HandyVault.Data;
using Xunit;

namespace HandyVault.Tests
{
	/// <summary>CSV, text and folder imports; CSV and XML exports.</summary>
	public class ImportExportTests
	{
		/// <summary>
		/// Creates any subfolder in the relative name, such as "in" or "Home/Sub", before writing,
		/// and returns the full path for the import call.
		/// </summary>
		private static string Write(VaultApp app, string name, string text)
		{
			var filename = Path.Combine(app.Folder, name);
			Directory.CreateDirectory(Path.GetDirectoryName(filename));
			File.WriteAllText(filename, text);
			return filename;
		}

		private static string[] Names(VaultApp app, TreeNode node)
		{
			// Expanded first so a folder filled on demand holds its real children before they are
			// listed.
			node.Expand();
			return node.Nodes.Cast<VaultEntityNode>().Select(n => n.Text + ":" + n.Entity.TypeName).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void CsvFileBecomesAFolderOfItemsNamedByTheNameColumnTheFirstColumnOrTheRow()
		{
			using (var app = new VaultApp())
			{
				// The header NAME matches the name column whatever its case, so bob's row becomes
				// item Mail with only Login and Password as fields; the quoted "p,w""d" keeps its
				// comma and collapses the doubled quote to p,w"d; the blank line makes no item,
				// and amy's empty name cell falls back to "Row 3".
				VaultApp.Call(app.Manager, "ImportCsvFile", app.Root, Write(app, "in/Accounts.csv", "Login,NAME,Password\nbob,Mail,\"p,w\"\"d\"\n\namy,,x\n"));
				// With no name column the first column's value, alpha, names the item, and Host is
				// still stored as an attribute.
				VaultApp.Call(app.Manager, "ImportCsvFile", app.Root, Write(app, "in/Hosts.csv", "Host,Address\nalpha,10.0.0.2\n"));

				var accounts = app.Child(app.Root, "Accounts");
				Assert.Equal(new[] { "Mail:Item", "Row 3:Item" }, Names(app, accounts));
				var mail = app.Child(accounts, "Mail").Entity;
				Assert.Equal(new[] { "Login", "Password" }, app.Client.GetAttributes(mail, AttributeType.Field).AllKeys);
				Assert.Equal("p,w\"d", app.Client.GetAttribute(mail, AttributeType.User, "Password"));
				var alpha = app.Child(app.Child(app.Root, "Hosts"), "alpha").Entity;
				Assert.Equal("alpha", app.Client.GetAttribute(alpha, AttributeType.User, "Host"));
			}
		}

		[Fact]
		public void TextFileBecomesAnItemShownAsText()
		{
			using (var app = new VaultApp())
			{
				VaultApp.Call(app.Manager, "ImportTextFile", app.Root, Write(app, "Wifi.txt", "key 1234\nline two"));

				var item = app.Child(app.Root, "Wifi");
				// The whole file, newline included, becomes the item's text, and the item is named
				// after the file without its extension.
				Assert.Equal("key 1234\nline two", app.Client.GetText(item.Entity));
				app.Tree.SelectedNode = item;
				Assert.IsType<VaultTextView>(app.View);
			}
		}

		[Fact]
		public void FolderImportTakesSubFoldersCsvAndTextFilesByExtension()
		{
			using (var app = new VaultApp())
			{
				Write(app, "Home/Hosts.csv", "Host\nalpha\n");
				Write(app, "Home/readme.txt", "read me");
				Write(app, "Home/page.htm", "<p>x</p>");
				Write(app, "Home/NOTES.TXT", "upper case is passed over");
				Write(app, "Home/data.bin", "other files too");
				Write(app, "Home/Sub/deep.xml", "<a/>");

				// Hosts.csv becomes a folder, the .txt, .htm and .xml files become items named
				// without extension, Sub becomes a folder, and NOTES.TXT and data.bin are not
				// imported.
				VaultApp.Call(app.Manager, "ImportFolder", app.Root, new DirectoryInfo(Path.Combine(app.Folder, "Home")));

				var home = app.Child(app.Root, "Home");
				Assert.Equal(new[] { "Hosts:Folder", "page:Item", "readme:Item", "Sub:Folder" }, Names(app, home));
				Assert.Equal(new[] { "deep:Item" }, Names(app, app.Child(home, "Sub")));
				Assert.Equal("alpha", app.Child(app.Child(home, "Hosts"), "alpha").Text);
			}
		}

		[Fact]
		public void CsvExportWritesTheFolderItemsWithQuotedValues()
		{
			using (var app = new VaultApp())
			{
				var mail = app.Client.CreateEntity(app.Root.Entity, "Item", "Mail, home", false);
				app.Client.SetAttribute(mail, AttributeType.User, "Login", "bob");
				app.Client.SetAttribute(mail, AttributeType.User, "Password", "say \"hi\"");
				var bank = app.Client.CreateEntity(app.Root.Entity, "Item", "Bank", false);
				app.Client.SetAttribute(bank, AttributeType.User, "Login", "amy");
				app.Client.CreateEntity(app.Root.Entity, "Folder", "Skipped", false);
				var filename = Path.Combine(app.Folder, "out.csv");

				VaultApp.Call(app.Manager, "ExportCsvFile", app.Root, filename);

				// The header is Name and the field names; rows come sorted by name, Bank's missing
				// Password leaves an empty last cell, values with a comma or quote are quoted with
				// inner quotes doubled, and the Skipped folder is left out.
				Assert.Equal(new[] { "Name,Login,Password", "Bank,amy,", "\"Mail, home\",bob,\"say \"\"hi\"\"\"" }, File.ReadAllLines(filename));
			}
		}

		[Fact]
		public void XmlExportWritesTheFolderWithItsItemsFieldsTextAndSubFolders()
		{
			using (var app = new VaultApp())
			{
				var sub = app.Client.CreateEntity(app.Root.Entity, "Folder", "Sub", false);
				var item = app.Client.CreateEntity(sub, "Item", "Mail", false);
				app.Client.SetAttribute(item, AttributeType.User, "Login", "bob");
				app.Client.UpdateText(item, "notes <&>");
				var filename = Path.Combine(app.Folder, "out.xml");

				app.Client.ExportXml(app.Root.Entity, filename);

				var root = XElement.Load(filename);
				Assert.Equal("Vault", (string)root.Attribute("Name"));
				var mail = root.Element("Folder").Element("Item");
				Assert.Equal("Sub", (string)root.Element("Folder").Attribute("Name"));
				Assert.Equal("Mail", (string)mail.Attribute("Name"));
				Assert.Equal("bob", (string)mail.Elements("Field").Single(f => (string)f.Attribute("Name") == "Login"));
				// The < and & are escaped in the file and come back unchanged when parsed.
				Assert.Equal("notes <&>", (string)mail.Element("Text"));
			}
		}
	}
}

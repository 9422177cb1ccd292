/*
 * Each browser test first builds a selected item with SelectedItem. OpenPage then writes a login
 * page with three inputs, opens it and returns what the manager printed, one name=value line per
 * filled input. The mapping test also reads back what the form saved. The generator test works on
 * its form alone.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HandyVault.Data;
using HandyVault.Forms;
using Xunit;

namespace HandyVault.Tests
{
	/// <summary>Opening a link fills the page's inputs through the item's input maps; the maps are
	/// edited from the inputs of the last page; the password generator.</summary>
	public class BrowserTests
	{
		private static string OpenPage(VaultApp app, Data.VaultEntity item)
		{
			var page = Path.Combine(app.Folder, "login.html");
			File.WriteAllText(page, "<form><input name='user'><INPUT type=password name=pass value='old'><input name='otp'><input type=submit></form>");
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			try
			{
				// Output is redirected only around this call and restored in finally, so a failing
				// open does not leave later code writing into this buffer.
				app.Manager.OpenInternetExplorer(new Uri(page).AbsoluteUri);
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		private static VaultEntity SelectedItem(VaultApp app)
		{
			var item = app.Client.CreateEntity(app.Root.Entity, "Item", "Mail", false);
			app.Client.UpdateAttributes(item, AttributeType.Instance, new NameValueCollection { { "Login", "bob" }, { "Password", "s3cret" } });
			app.Manager.Refresh(app.Root);
			// OpenPage passes no item to the manager, so the item used for filling has to come
			// from this selection.
			app.Tree.SelectedNode = app.Child(app.Root, "Mail");
			return item;
		}

		[Fact]
		public void OpenedLinkFillsMappedInputsFromTheItemsFields()
		{
			using (var app = new VaultApp())
			{
				var item = SelectedItem(app);
				// otp maps to Gone, a field the item lacks, so that input is filled with nothing
				// and shows as otp=.
				app.Client.UpdateAttributes(item, AttributeType.Source, new NameValueCollection { { "user", "Login" }, { "pass", "Password" }, { "otp", "Gone" } });

				var filled = OpenPage(app, item);

				Assert.Equal(new[] { "user=bob", "pass=s3cret", "otp=" }, filled.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
				// Fields records every input name of the page just opened, in page order, whether
				// it is mapped or not.
				Assert.Equal(new[] { "user", "pass", "otp" }, app.Manager.Fields);
			}
		}

		[Fact]
		public void InputMapsOfferTheLastPagesInputsAndSaveTheChosenFields()
		{
			using (var app = new VaultApp())
			{
				var item = SelectedItem(app);
				app.Client.SetAttribute(item, AttributeType.Source, "pin", "Pin");
				// Only pin is mapped and the page has no pin input, so nothing is filled; the
				// page's inputs are still recorded for the form below.
				Assert.Equal(string.Empty, OpenPage(app, item));

				using (var form = new InputMappingForm())
				{
					form.Manager = app.Manager;
					form.Entity = item;
					form.Show();
					var boxes = form.Controls.Find("mappingPanel", true).Single().Controls.OfType<ComboBox>().ToArray();
					// There is one box per input of the last page, then one for the saved pin map
					// that the page lacked; each box offers an empty choice and the item's field
					// names.
					Assert.Equal(new[] { "user", "pass", "otp", "pin" }, boxes.Select(b => b.Tag));
					Assert.Equal(new[] { "", "Login", "Password" }, boxes[0].Items.Cast<string>());
					Assert.Equal("Pin", boxes[3].SelectedItem);

					boxes[0].SelectedItem = "Login";
					boxes[1].SelectedItem = "Password";
					boxes[3].SelectedItem = "";
					VaultApp.Find<Button>(form, "okButton").PerformClick();
				}

				var maps = app.Client.GetAttributes(item, AttributeType.Source);
				// Clearing pin deleted its map and otp was never chosen, which leaves two keys,
				// returned as pass then user.
				Assert.Equal(new[] { "pass", "user" }, maps.AllKeys);
				Assert.Equal("Login", maps["user"]);
				Assert.Equal(new[] { "user=bob", "pass=s3cret" }, OpenPage(app, item).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
			}
		}

		[Fact]
		public void GeneratedPasswordHoldsTheChosenCharacterSetsWithinTheLength()
		{
			using (var form = new PasswordGeneratorForm())
			{
				form.Show();
				var password = form.Password;

				Assert.InRange(password.Length, 10, 12);
				Assert.InRange(password.Count(char.IsUpper), 2, 6);
				Assert.InRange(password.Count(char.IsLower), 2, 6);
				Assert.InRange(password.Count(char.IsDigit), 2, 6);
				Assert.Equal(2, password.Count(c => "!@#$%^&*(){}[]".IndexOf(c) >= 0));

				// cleared sets add nothing, and the password ends when the other sets are spent
				VaultApp.Find<TextBox>(form, "upperTextBox").Text = "";
				VaultApp.Find<TextBox>(form, "lowerTextBox").Text = "";
				VaultApp.Find<Button>(form, "generateButton").PerformClick();
				// With upper and lower case cleared, six digits plus two symbols make 8
				// characters, short of the 10 the default settings otherwise reach.
				Assert.Equal(8, form.Password.Length);
				Assert.Equal(2, form.Password.Count(c => "!@#$%^&*(){}[]".IndexOf(c) >= 0));
				Assert.Equal(6, form.Password.Count(char.IsDigit));
			}

			// Load runs before the dialog and its buttons are visible
			using (var form = new PasswordGeneratorForm())
			{
				VaultApp.Call(form, "PasswordGenerationForm_Load", form, EventArgs.Empty);
				Assert.InRange(form.Password.Length, 10, 12);
			}
		}
	}
}

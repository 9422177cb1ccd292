/*
 * Tests the SQL Server Compact store without any window: creating and reopening password-protected
 * files, password changes, the entity hierarchy, attributes by kind, long text and unique sibling
 * names. xUnit makes a new instance per test, so each test has its own temporary .hvd path and
 * store, and Dispose closes the store and deletes the file after it. Create fills a VaultEntity
 * and saves it under a parent, or at the top level for a null parent.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Specialized;
using System.Data.SqlServerCe;
using HandyVault.Data;
using HandyVault.Data.SqlCe;
using Xunit;

namespace HandyVault.Tests
{
	public class VaultSqlCeDataTests : IDisposable
	{
		private readonly string filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".hvd");
		private readonly VaultSqlCeData data = new VaultSqlCeData();

		public void Dispose()
		{
			data.Close();
			File.Delete(filename);
		}

		private VaultEntity Create(VaultEntity parent, string type, string name)
		{
			// A null parent becomes Guid.Empty, which the reopened root in the first test shows as
			// its ParentID.
			var entity = new VaultEntity { ParentID = parent == null ? Guid.Empty : parent.EntityID, TypeName = type, Name = name };
			data.CreateEntity(entity);
			return entity;
		}

		[Fact]
		public void CreatedFileReopensWithItsPasswordAndHidesItsText()
		{
			data.Create(filename, "s3cret");
			var root = Create(null, "Folder", "Secrets");
			data.SetAttribute(root, AttributeType.User, "Password", "hunter2-plaintext");
			data.Close();

			// Read as ASCII, the raw bytes hold neither the attribute value, the entity name nor
			// schema text, so none of it is stored as plain text.
			var bytes = File.ReadAllBytes(filename);
			var text = System.Text.Encoding.ASCII.GetString(bytes);
			Assert.DoesNotContain("hunter2-plaintext", text);
			Assert.DoesNotContain("Secrets", text);
			Assert.DoesNotContain("CREATE TABLE", text);

			data.Open(filename, "s3cret");
			var reopened = data.GetEntities(null).Single();
			Assert.Equal("Secrets", reopened.Name);
			Assert.Equal(Guid.Empty, reopened.ParentID);
			Assert.Equal("hunter2-plaintext", data.GetAttribute(reopened, AttributeType.User, "Password"));
			Assert.Equal("List", data.GetEntityType(reopened.TypeName).DefaultView);

			// disposing the store closes its connection, as a using block expects
			data.Dispose();
			Assert.Null(VaultApp.Field<SqlCeConnection>(data, "connection"));
		}

		[Fact]
		public void QuotesAndSemicolonsStayInTheFileNameAndPassword()
		{
			// A semicolon separates connection string keys, so a quote and a semicolon in both
			// file name and password check that each reaches the database whole.
			var odd = Path.Combine(Path.GetTempPath(), "o'n;e " + Guid.NewGuid() + ".hvd");
			try
			{
				data.Create(odd, "it's;mine");
				data.Close();

				// Only the part before the quote is refused, so the full "it's;mine" was set.
				Assert.Throws<SqlCeException>(() => new VaultSqlCeData().Open(odd, "it"));
				data.Open(odd, "it's;mine");
				Assert.Equal(odd, data.FileName);
			}
			finally
			{
				data.Close();
				File.Delete(odd);
			}
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			data.Create(filename, "right");
			data.Close();

			var other = new VaultSqlCeData();
			Assert.Throws<SqlCeException>(() => other.Open(filename, "wrong"));
			// Opening a missing file fails and does not create one.
			Assert.Throws<SqlCeException>(() => other.Open(filename + ".missing", "right"));
			Assert.False(File.Exists(filename + ".missing"));
		}

		[Fact]
		public void ChangePasswordLetsOnlyTheNewPasswordOpenTheFile()
		{
			data.Create(filename, "old");
			Create(null, "Folder", "Root");
			data.ChangePassword("old", "new");
			Assert.Equal("Root", data.GetEntities(null).Single().Name);
			data.Close();

			Assert.Throws<SqlCeException>(() => new VaultSqlCeData().Open(filename, "old"));
			// Changing the password on a closed store throws as well.
			Assert.Throws<SqlCeException>(() => data.ChangePassword("old", "newer"));
			data.Open(filename, "new");
			Assert.Equal("Root", data.GetEntities(null).Single().Name);
		}

		[Fact]
		public void EntitiesAreCreatedRenamedMovedListedAndDeletedWithTheirDescendants()
		{
			data.Create(filename, "pw");
			var root = Create(null, "Folder", "Root");
			var a = Create(root, "Folder", "A");
			var b = Create(root, "Folder", "B");
			var item = Create(a, "Item", "Login");
			var deep = Create(item, "Item", "Deep");
			data.SetAttribute(item, AttributeType.User, "User", "bob");
			data.UpdateText(deep, "notes");

			item.Name = "Mail";
			data.UpdateEntity(item);
			// The new parent comes first: item goes from A to B, and Deep stays under item.
			data.MoveEntity(b, item);

			Assert.Equal(new[] { "A", "B" }, data.GetEntities(root).Select(e => e.Name));
			Assert.Empty(data.GetEntities(a));
			Assert.Equal("Mail", data.GetEntities(b).Single().Name);
			Assert.Equal(item.EntityID, data.GetEntities(item).Single().ParentID);

			// Deleting B takes item and Deep with it; their attribute and text then read back as
			// empty strings, not null.
			data.DeleteEntity(b);

			Assert.Equal(new[] { "A" }, data.GetEntities(root).Select(e => e.Name));
			Assert.Equal(string.Empty, data.GetAttribute(item, AttributeType.User, "User"));
			Assert.Equal(string.Empty, data.GetText(deep));
			// purged, not only flagged: the names are free again
			Assert.Equal("Mail", data.GetUniqueEntityName(b, "Mail"));
			Assert.Equal("B", data.GetUniqueEntityName(root, "B"));
		}

		[Fact]
		public void AttributesAreSetReplacedAndReadBackByKind()
		{
			data.Create(filename, "pw");
			var root = Create(null, "Folder", "Root");
			var one = Create(root, "Item", "One");
			var two = Create(root, "Item", "Two");

			data.SetAttribute(one, AttributeType.User, "Login", "first");
			data.SetAttribute(one, AttributeType.User, "Login", "second");
			data.SetAttribute(one, AttributeType.Internal, "WordWrap", "True");
			data.UpdateAttributes(two, AttributeType.Instance, new NameValueCollection { { "Url", "http://x" }, { "Pin", "1234" } });
			// UpdateAttributes replaces the whole set, so Pin from the first call is gone.
			data.UpdateAttributes(two, AttributeType.Instance, new NameValueCollection { { "Url", "http://y" } });

			// A value written as User reads back as Field and Instance too, the second write
			// replacing the first, while the Internal WordWrap stays out of the Instance keys.
			Assert.Equal("second", data.GetAttribute(one, AttributeType.Field, "Login"));
			Assert.Equal(new[] { "Login" }, data.GetAttributes(one, AttributeType.Instance).AllKeys);
			Assert.Equal("True", data.GetAttributes(one, AttributeType.Internal)["WordWrap"]);
			Assert.Equal("http://y", data.GetAttributes(two, AttributeType.User)["Url"]);
			Assert.Null(data.GetAttributes(two, AttributeType.User)["Pin"]);
			// The names used by root's children, Login from One and Url from Two, without the
			// Internal WordWrap.
			Assert.Equal(new[] { "Login", "Url" }, data.GetAttributeNames(root).OrderBy(n => n));
		}

		[Fact]
		public void LongTextIsStoredInChunksAndReadBackWhole()
		{
			data.Create(filename, "pw");
			var item = Create(null, "Item", "Notes");
			// 3999 + 1 + 4000 + 3 = 8003 characters, with a non-ASCII é at index 3999 between two
			// long runs.
			var text = new string('x', 3999) + "\u00e9" + new string('y', 4000) + "end";

			data.UpdateText(item, text);
			Assert.Equal(text, data.GetText(item));

			// A shorter text replaces the long one whole, leaving nothing of it behind.
			data.UpdateText(item, "short");
			Assert.Equal("short", data.GetText(item));
		}

		[Fact]
		public void UniqueNamesCountUpAmongSiblingsOnly()
		{
			data.Create(filename, "pw");
			var root = Create(null, "Folder", "Root");
			Create(root, "Item", "New Item");
			Create(root, "Item", "New Item (2)");

			// "New Item" and "New Item (2)" are taken, so the count goes on to (3); at the top
			// level only Root is a sibling, so "New Item" is free and "Root" becomes "Root (2)".
			Assert.Equal("New Item (3)", data.GetUniqueEntityName(root, "New Item"));
			Assert.Equal("New Item", data.GetUniqueEntityName(null, "New Item"));
			Assert.Equal("Root (2)", data.GetUniqueEntityName(null, "Root"));
		}
	}
}

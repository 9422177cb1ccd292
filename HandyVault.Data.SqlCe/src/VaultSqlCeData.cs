/*
 * Stores a vault of named entities in an encrypted SQL Server Compact database file and implements
 * IVaultData over it. Open or Create sets up one shared connection that every other data method
 * uses, so those methods need a prior Open or Create and fail after Close. Entities form a tree
 * through ParentID, and each one carries attributes keyed by type and name. Long text is split
 * into numbered attribute rows that GetText joins back in name order. Deletion marks rows,
 * cascades the mark down the tree, then removes attributes and rows leaf first.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Text;

using RenteTo.Common;

namespace HandyVault.Data.SqlCe
{
	/// <summary>
	/// Owns the single open connection, which Dispose and Close release. Read methods return new
	/// objects built from rows, while CreateEntity and DeleteEntity also change the object passed
	/// in.
	/// </summary>
	public class VaultSqlCeData : IVaultData, IDisposable
	{
		/// <summary>
		/// Null until Open succeeds and again after Close; every query method dereferences it
		/// through Connection, so calls made while it is null throw.
		/// </summary>
		private SqlCeConnection connection;
		/// <summary>
		/// Full path of the opened file, kept so ChangePassword can build connection strings for
		/// the same file and reopen it.
		/// </summary>
		private string filename;
		
		protected SqlCeConnection Connection
		{
			get { return connection; }
		}
		
		public string FileName
		{
			get { return filename; }
		}
		
		/// <summary>
		/// Closes the live connection, runs the engine with the old connection string and rewrites
		/// the database using the new one, which carries the new password, then reopens with the
		/// new password. If the old password is wrong the engine throws, and the object stays
		/// closed because Close already ran.
		/// </summary>
		public void ChangePassword(string oldPassword, string newPassword)
		{
			string oldConnectionString = GetConnectionString(filename, oldPassword);
			string newConnectionString = GetConnectionString(filename, newPassword);

			// The connection string requests exclusive mode, so the held connection is released
			// before the engine works on the file.
			this.Close();
			using (SqlCeEngine engine = new SqlCeEngine(oldConnectionString))
			{
				engine.Compact(newConnectionString);
			}

			this.Open(filename, newPassword);
		}
		
		/// <summary>
		/// Repeated calls do nothing, because the field is cleared after the first.
		/// </summary>
		public void Close()
		{
			if (connection != null)
			{
				connection.Close();
				connection = null;
			}
		}

		/// <summary>
		/// Creates a new encrypted database file, then opens it, which also runs schema validation
		/// on it.
		/// </summary>
		public void Create(string filename, string password)
		{
			string connectionString = GetConnectionString(filename, password);

			try
			{
				using (SqlCeEngine engine = new SqlCeEngine(connectionString))
				{
					engine.CreateDatabase();
				}
			}
			catch (DllNotFoundException)
			{
				// A missing native engine library surfaces as DllNotFoundException, which is
				// turned into an instruction to install the runtime.
				throw new InvalidOperationException("Please install SQL Server Compact 3.5 SP1.");
			}
			
			this.Open(filename, password);
		}
		
		/// <summary>
		/// Assigns a fresh Guid and clears Deleted on the caller's object before inserting, so the
		/// caller sees the new EntityID afterwards.
		/// </summary>
		public void CreateEntity(VaultEntity entity)
		{
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				entity.EntityID = Guid.NewGuid();
				entity.Deleted = false;

				command.CommandText = "INSERT INTO Entities (EntityID, ParentID, Type, Name, Deleted) VALUES (@EntityID, @ParentID, @Type, @Name, @Deleted);";
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = entity.ParentID.ToDBValue();
				command.Parameters.Add("@Type", SqlDbType.NVarChar, 255).Value = entity.TypeName.ToDBValue();
				command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entity.Name.ToDBValue();
				command.Parameters.Add("@Deleted", SqlDbType.Bit).Value = entity.Deleted.ToDBValue();

				command.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// Stores the three collections in their string form. Views and Icons are declared with 255
		/// characters, while Children has no declared length.
		/// </summary>
		public void CreateEntityType(VaultEntityType entityType)
		{
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "INSERT INTO [Types] ([Name], [Views], [Icons], [Children]) VALUES (@Name, @Views, @Icons, @Children);";
				command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityType.Name.ToDBValue();
				command.Parameters.Add("@Views", SqlDbType.NVarChar, 255).Value = entityType.Views.ToString().ToDBValue();
				command.Parameters.Add("@Icons", SqlDbType.NVarChar, 255).Value = entityType.Icons.ToString().ToDBValue();
				command.Parameters.Add("@Children", SqlDbType.NVarChar).Value = entityType.Children.ToString().ToDBValue();

				command.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// Deletes in phases. The entity is marked first, then the mark spreads down the tree one
		/// level per statement run. Next the attributes of all marked entities are dropped, and
		/// finally the marked rows are removed leaf first.
		/// </summary>
		public void DeleteEntity(VaultEntity entity)
		{
			entity.Deleted = true;
			
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "UPDATE Entities SET Deleted = @Deleted WHERE EntityID = @EntityID;";
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.Parameters.Add("@Deleted", SqlDbType.Bit).Value = entity.Deleted.ToDBValue();
				command.ExecuteNonQuery();
			}

			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText =
					"UPDATE Entities SET Deleted = 1 WHERE EXISTS (SELECT Deleted FROM Entities AS parent WHERE parent.EntityID = Entities.ParentID AND parent.Deleted = 1 AND Entities.Deleted = 0);";
				// Each run marks the unmarked children of already marked parents, and the loop
				// repeats until a run changes no row. For A with child B and grandchild C, run one
				// marks B, run two marks C and run three returns 0.
				int resultCount = 1;
				while (resultCount > 0)
				{
					resultCount = command.ExecuteNonQuery();
				}

				// Runs once, after the cascade has finished, so attributes of every marked
				// descendant are removed too.
				command.CommandText =
					"DELETE FROM Attributes WHERE EXISTS (SELECT Deleted FROM Entities AS parent WHERE parent.EntityID = Attributes.EntityID AND parent.Deleted = 1);";
				command.ExecuteNonQuery();

				// A marked row is removed only when no row names it as parent, so the loop trims
				// leaves. For A, B and C it deletes C, then B, then A, and stops when a run
				// deletes nothing.
				command.CommandText =
					"DELETE FROM Entities WHERE Deleted = 1 AND NOT EXISTS (SELECT Deleted FROM Entities AS child WHERE child.ParentID = Entities.EntityID);";
				resultCount = 1;
				while (resultCount > 0)
				{
					resultCount = command.ExecuteNonQuery();
				}
			}
		}
		
		/// <summary>
		/// Removes the type row by name only; entities whose Type column holds that name are not
		/// touched here.
		/// </summary>
		public void DeleteEntityType(VaultEntityType entityType)
		{
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "DELETE FROM [Types] WHERE [Name] = @Name;";
				command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityType.Name.ToDBValue();
				command.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// Returns the value of one attribute with surrounding whitespace trimmed, or an empty
		/// string when no row matches.
		/// </summary>
		public string GetAttribute(VaultEntity entity, AttributeType attributeType, string attributeName)
		{
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "SELECT Value FROM Attributes WHERE EntityID = @EntityID AND Type = @Type AND Name = @Name;";
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)attributeType;
				command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = attributeName.ToDBValue();
				
				object result = command.ExecuteScalar();
				if (result != null)
				{
					return result.ToString().Trim();
				}
			}

			return string.Empty;
		}
		
		/// <summary>
		/// Collects the distinct Field attribute names used by any direct child of the given
		/// entity, not by the entity itself.
		/// </summary>
		public string[] GetAttributeNames(VaultEntity parentEntity)
		{
			List<string> attributeNames = new List<string>();
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "SELECT DISTINCT a.Name FROM Entities AS e JOIN Attributes AS a ON a.EntityID = e.EntityID WHERE e.ParentID = @ParentID AND a.Type = @Type;";
				command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityID.ToDBValue();
				command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)AttributeType.Field;
				
				using (SqlCeDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						attributeNames.Add(reader.ToString(0));
					}
				}
			}

			return attributeNames.ToArray();
		}

		/// <summary>
		/// Returns all attributes of one type for the entity, ordered by name. An entity with none
		/// yields an empty collection, not null.
		/// </summary>
		public NameValueCollection GetAttributes(VaultEntity entity, AttributeType attributeType)
		{
			NameValueCollection attributes = new NameValueCollection();
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "SELECT Name, Value FROM Attributes WHERE EntityID = @EntityID AND Type = @Type ORDER BY Name;";
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)attributeType;

				using (SqlCeDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						attributes.Add(reader.ToString(0), reader.ToString(1));
					}
				}
			}
			return attributes;
		}
		
		/// <summary>
		/// A null parent lists root entities, those whose ParentID is NULL, and any other parent
		/// lists its direct children. Marked-deleted rows are excluded and the results are sorted
		/// by name.
		/// </summary>
		public IList<VaultEntity> GetEntities(VaultEntity parentEntity)
		{
			List<VaultEntity> entities = new List<VaultEntity>();
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				if (parentEntity == null)
				{
					command.CommandText = "SELECT EntityID, ParentID, Type, Name, Deleted FROM Entities WHERE ParentID IS NULL AND Deleted = 0 ORDER BY Name;";
				}
				else
				{
					command.CommandText = "SELECT EntityID, ParentID, Type, Name, Deleted FROM Entities WHERE ParentID = @ParentID AND Deleted = 0 ORDER BY Name;";
					command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityID.ToDBValue();
				}

				using (SqlCeDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						VaultEntity entity = new VaultEntity();
						entity.EntityID = reader.ToGuid("EntityID");
						entity.ParentID = reader.ToGuid("ParentID");
						entity.TypeName = reader.ToString("Type");
						entity.Name = reader.ToString("Name");
						entity.Deleted = reader.ToBoolean("Deleted");
						entities.Add(entity);
					}
				}
			}

			return entities;
		}

		/// <summary>
		/// Looks up a non-deleted entity by exact name under the parent, or at the root when parent
		/// is null. Returns an entity built from the first row read, or null when none matches.
		/// </summary>
		public VaultEntity GetEntity(VaultEntity parentEntity, string entityName)
		{
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				if (parentEntity == null)
				{
					command.CommandText = "SELECT EntityID, ParentID, Type, Name, Deleted FROM Entities WHERE ParentID IS NULL AND Name = @Name AND Deleted = 0;";
					command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityName.ToDBValue();
				}
				else
				{
					command.CommandText = "SELECT EntityID, ParentID, Type, Name, Deleted FROM Entities WHERE ParentID = @ParentID AND Name = @Name AND Deleted = 0;";
					command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityID.ToDBValue();
					command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityName.ToDBValue();
				}

				using (SqlCeDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						VaultEntity entity = new VaultEntity();
						entity.EntityID = reader.ToGuid("EntityID");
						entity.ParentID = reader.ToGuid("ParentID");
						entity.TypeName = reader.ToString("Type");
						entity.Name = reader.ToString("Name");
						entity.Deleted = reader.ToBoolean("Deleted");
						return entity;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the type with that name, with its three lists rebuilt from the stored strings,
		/// or null when no row has that name.
		/// </summary>
		public VaultEntityType GetEntityType(string typeName)
		{
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "SELECT [Name], [Views], [Icons], [Children] FROM [Types] WHERE [Name] = @Name;";
				command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = typeName.ToDBValue();

				using (SqlCeDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						VaultEntityType entityType = new VaultEntityType();
						entityType.Name = reader.ToString("Name");
						entityType.Views = new DelimitedStringCollection(reader.ToString("Views"));
						entityType.Icons = new DelimitedStringCollection(reader.ToString("Icons"));
						entityType.Children = new DelimitedStringCollection(reader.ToString("Children"));
						return entityType;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns all types sorted by name, or an empty list when none exist.
		/// </summary>
		public IList<VaultEntityType> GetEntityTypes()
		{
			List<VaultEntityType> entityTypes = new List<VaultEntityType>();
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "SELECT [Name], [Views], [Icons], [Children] FROM [Types] ORDER BY [Name];";

				using (SqlCeDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						VaultEntityType entityType = new VaultEntityType();
						entityType.Name = reader.ToString("Name");
						entityType.Views = new DelimitedStringCollection(reader.ToString("Views"));
						entityType.Icons = new DelimitedStringCollection(reader.ToString("Icons"));
						entityType.Children = new DelimitedStringCollection(reader.ToString("Children"));
						entityTypes.Add(entityType);
					}
				}
			}

			return entityTypes;
		}
		
		/// <summary>
		/// Joins the Text attribute chunks in name order. UpdateText names chunks with zero-padded
		/// indices, so string order equals chunk order and the text comes back as written.
		/// </summary>
		public string GetText(VaultEntity entity)
		{
			StringBuilder text = new StringBuilder();
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "SELECT Value FROM Attributes WHERE EntityID = @EntityID AND Type = @Type ORDER BY Name;";
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)AttributeType.Text;

				using (SqlCeDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						text.Append(reader.ToString(0));
					}
				}
			}
			return text.ToString();
		}
		
		/// <summary>
		/// Probes names until one is free under the same parent: Report, then Report (2), Report
		/// (3) and so on. The query does not filter on Deleted, so names of marked-deleted rows
		/// still count as taken. The loop ends only when a probe finds no row.
		/// </summary>
		public string GetUniqueEntityName(VaultEntity parentEntity, string entityName)
		{
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				if (parentEntity == null)
				{
					command.CommandText = "SELECT Name FROM Entities WHERE Name = @Name AND ParentID IS NULL;";
				}
				else
				{
					command.CommandText = "SELECT Name FROM Entities WHERE Name = @Name AND ParentID = @ParentID;";
					command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityID.ToDBValue();
				}

				// The name parameter is added once and its value changed on each try, so one
				// command serves every probe.
				SqlCeParameter nameParameter = command.Parameters.Add("@Name", SqlDbType.NVarChar, 255);
				int count = 1;
				while (true)
				{
					// A count of 1 gives the bare name; a count of 2 gives the name followed by a
					// space and (2).
					string tryName = entityName + (count > 1 ? " (" + count + ")" : string.Empty);
					nameParameter.Value = tryName.ToDBValue();
					if (command.ExecuteScalar() == null)
						return tryName;
					count++;
				}
			}
		}
		
		/// <summary>
		/// Reparents by updating ParentID only. parentEntity must be non-null because its EntityID
		/// is read, and the passed entity object's ParentID field is left unchanged.
		/// </summary>
		public void MoveEntity(VaultEntity parentEntity, VaultEntity entity)
		{
			using (SqlCeCommand command = connection.CreateCommand())
			{
				command.CommandText = "UPDATE Entities SET ParentID = @ParentID WHERE EntityID = @EntityID;";
				command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityID.ToDBValue();
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Stores the full path, validates the schema through a separate schema object built from
		/// the same connection string, and only then opens the shared connection. If validation
		/// throws, no connection is opened, but filename has already been updated.
		/// </summary>
		public void Open(string filename, string password)
		{
			FileInfo info = new FileInfo(filename);
			this.filename = info.FullName;

			string connectionString = GetConnectionString(filename, password);

			try
			{
				VaultSqlCeSchema schema = new VaultSqlCeSchema(connectionString);
				schema.Validate();
			}
			catch (DllNotFoundException)
			{
				throw new InvalidOperationException("Please install SQL Server Compact 3.5 SP1.");
			}

			this.connection = new SqlCeConnection(connectionString);
			this.connection.Open();
		}
		
		/// <summary>
		/// Does nothing for an entity marked deleted. Otherwise it replaces any value with the same
		/// type and name by deleting and then inserting inside one transaction, so a failed insert,
		/// which skips Commit, does not keep the delete.
		/// </summary>
		public void SetAttribute(VaultEntity entity, AttributeType attributeType, string attributeName, string value)
		{
			if (entity.Deleted)
			{
				return;
			}

			using (SqlCeCommand command = Connection.CreateCommand())
			using (SqlCeTransaction transaction = connection.BeginTransaction())
			{
				command.CommandText = "DELETE FROM Attributes WHERE EntityID = @EntityID AND Type = @Type AND Name = @Name;";
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)attributeType;
				command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = attributeName.ToDBValue();
				// The command is enlisted in the transaction before its first execution and keeps
				// it for the insert that follows.
				command.Transaction = transaction;
				command.ExecuteNonQuery();
				// The command keeps its three existing parameters, and only @Value is added for
				// the insert.
				command.CommandText = "INSERT INTO Attributes (EntityID, Type, Name, Value) VALUES (@EntityID, @Type, @Name, @Value);";
				command.Parameters.Add("@Value", SqlDbType.NVarChar).Value = value.ToDBValue();
				command.ExecuteNonQuery();
				
				transaction.Commit();
			}
		}

		/// <summary>
		/// Replaces every attribute of one type with the given collection in one transaction. A
		/// null collection only clears that type, and a name with several values is stored as the
		/// single comma-joined string the indexer returns.
		/// </summary>
		public void UpdateAttributes(VaultEntity entity, AttributeType attributeType, NameValueCollection attributes)
		{
			if (entity.Deleted)
			{
				return;
			}

			using (SqlCeCommand command = Connection.CreateCommand())
			using (SqlCeTransaction transaction = connection.BeginTransaction())
			{
				command.CommandText = "DELETE FROM Attributes WHERE EntityID = @EntityID AND Type = @Type;";
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)attributeType;
				command.Transaction = transaction;
				command.ExecuteNonQuery();

				if (attributes != null)
				{
					command.CommandText = "INSERT INTO Attributes (EntityID, Type, Name, Value) VALUES (@EntityID, @Type, @Name, @Value);";
					SqlCeParameter nameParameter = command.Parameters.Add("@Name", SqlDbType.NVarChar, 255);
					SqlCeParameter valueParameter = command.Parameters.Add("@Value", SqlDbType.NVarChar);

					foreach (string attributeName in attributes.Keys)
					{
						nameParameter.Value = attributeName.ToDBValue();
						valueParameter.Value = attributes[attributeName].ToDBValue();
						command.ExecuteNonQuery();
					}
				}
				
				transaction.Commit();
			}
		}
		
		/// <summary>
		/// Writes Type, Name and Deleted for the row, and ParentID is changed only through
		/// MoveEntity. Setting Deleted true here marks only this row, without the cascade that
		/// DeleteEntity runs.
		/// </summary>
		public void UpdateEntity(VaultEntity entity)
		{
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "UPDATE Entities SET Type = @Type, Name = @Name, Deleted = @Deleted WHERE EntityID = @EntityID;";
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.Parameters.Add("@Type", SqlDbType.NVarChar, 255).Value = entity.TypeName.ToDBValue();
				command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entity.Name.ToDBValue();
				command.Parameters.Add("@Deleted", SqlDbType.Bit).Value = entity.Deleted.ToDBValue();
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Updates the lists of the type found by name. The name itself cannot be changed this way
		/// because it is the lookup key.
		/// </summary>
		public void UpdateEntityType(VaultEntityType entityType)
		{
			using (SqlCeCommand command = Connection.CreateCommand())
			{
				command.CommandText = "UPDATE [Types] SET [Views] = @Views, [Icons] = @Icons, [Children] = @Children WHERE [Name] = @Name;";
				command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityType.Name.ToDBValue();
				command.Parameters.Add("@Views", SqlDbType.NVarChar, 255).Value = entityType.Views.ToString().ToDBValue();
				command.Parameters.Add("@Icons", SqlDbType.NVarChar, 255).Value = entityType.Icons.ToString().ToDBValue();
				command.Parameters.Add("@Children", SqlDbType.NVarChar).Value = entityType.Children.ToString().ToDBValue();
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Replaces the entity's Text attributes with the text split into chunks of at most 4000
		/// characters, named 00000, 00001 and so on. Null or empty text only removes the existing
		/// chunks.
		/// </summary>
		public void UpdateText(VaultEntity entity, string text)
		{
			if (entity.Deleted)
			{
				return;
			}

			using (SqlCeCommand command = Connection.CreateCommand())
			using (SqlCeTransaction transaction = connection.BeginTransaction())
			{
				command.CommandText = "DELETE FROM Attributes WHERE EntityID = @EntityID AND Type = @Type;";
				command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityID.ToDBValue();
				command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)AttributeType.Text;
				command.Transaction = transaction;
				command.ExecuteNonQuery();

				if (text != null && text.Length > 0)
				{
					int maxLength = 4000;
					// For 9000 characters, lineCount is 9000 / 4000 + 1 = 3, giving chunks
					// starting at 0, 4000 and 8000, the last one 1000 characters long.
					int lineCount = (text.Length / maxLength) + 1;
					
					command.CommandText = "INSERT INTO Attributes (EntityID, Type, Name, Value) VALUES (@EntityID, @Type, @Name, @Value);";
					SqlCeParameter nameParameter = command.Parameters.Add("@Name", SqlDbType.NVarChar, 255);
					SqlCeParameter valueParameter = command.Parameters.Add("@Value", SqlDbType.NVarChar);

					for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
					{
						nameParameter.Value = lineIndex.ToString("00000");
						int startPos = lineIndex * maxLength;
						// The last chunk takes the rest of the string, since it may be shorter
						// than maxLength.
						if (lineIndex == lineCount - 1)
						{
							valueParameter.Value = text.Substring(startPos);
						}
						else
						{
							valueParameter.Value = text.Substring(startPos, maxLength);
						}
						command.ExecuteNonQuery();
					}
				}
				
				transaction.Commit();
			}
		}
		
		/// <summary>
		/// Builds a connection string that always requests encryption and exclusive mode.
		/// </summary>
		private string GetConnectionString(string filename, string password)
		{
			// A null or empty password is replaced by a fixed built-in value, so files created
			// without a password are still encrypted and can be reopened the same way.
			if (string.IsNullOrEmpty(password))
			{
				byte[] data = Convert.FromBase64String("UExBQ0VIT0xERVI=");
				password = Encoding.ASCII.GetString(data);
			}
			// A quote inside a quoted value is doubled, so quotes and semicolons stay in the value.
			return string.Format("Data Source='{0}';Password='{1}';Encrypt=true;Mode=Exclusive;", filename.Replace("'", "''"), password.Replace("'", "''"));
		}

		#region IDisposable Members

		/// <summary>
		/// Passes false, so finalization does not call Close.
		/// </summary>
		~VaultSqlCeData()
		{
			Dispose(false);
		}

		/// <summary>
		/// Closes the connection and suppresses the finalizer, since the finalizer would have
		/// nothing left to do.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Close();
			}
		}

		#endregion
	}
}

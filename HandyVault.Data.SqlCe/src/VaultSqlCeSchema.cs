/*
 * Checks the version recorded in a SQL Server Compact database's Configuration table and builds
 * the schema when none is there. Validate reads the version through GetVersion, which treats both
 * a missing Configuration table and a missing Version row as not installed. In that case Create
 * runs the schema script as one batch, then stores a new database ID and the current version. Each
 * step opens its own connection from the stored connection string.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using RenteTo.Common;

namespace HandyVault.Data.SqlCe
{
	public class VaultSqlCeSchema
	{
		private string connectionString;
		private Version CurrentVersion = new Version("1.0.0.0");
		private Version SupportedVersion = new Version("1.0.0.0");
		/// <summary>
		/// Returned instead of null so Validate can compare with Version's value equality; equal to
		/// CurrentVersion falls through every branch unchanged.
		/// </summary>
		private Version NotInstalled = new Version("0.0.0.0");

#region Constructors 

		public VaultSqlCeSchema(string connectionString)
		{
			this.connectionString = connectionString;
		}

#endregion

#region Methods 

		public void Validate()
		{
			Version version = GetVersion();

			if (version == NotInstalled)
			{
				Create();
			}
			else if (version < SupportedVersion)
			{
				throw new InvalidOperationException(string.Format(
					"The database schema is not supported (expected '{0}' received '{1}').",
					CurrentVersion,
					version));
			}
			else if (version < CurrentVersion)
			{
				Upgrade();
			}
			else if (version > CurrentVersion)
			{
				throw new InvalidOperationException(string.Format(
					"The database schema is not supported (expected '{0}' received '{1}').",
					CurrentVersion,
					version));
			}
		}

		private void Create()
		{
			// The resource name is built from this type's namespace, e.g.
			// HandyVault.Data.SqlCe.Resources.Create Schema.sqlce, so moving the class to another
			// namespace changes the name looked up.
			string schema = Resource.GetString(GetType().Namespace + ".Resources.Create Schema.sqlce");

			using (SqlCeConnection connection = new SqlCeConnection(connectionString))
			{
				connection.Open();

				SqlCeUtility.ExecuteBatch(connection, schema);

				// The version row is written last, after the script and the ID, so it is stored
				// only once those steps have run without throwing.
				SetDatabaseIdentifier(connection);
				SetVersion(connection);
			}
		}

		private Version GetVersion()
		{
			try
			{
				using (SqlCeConnection connection = new SqlCeConnection(connectionString))
				{
					connection.Open();

					using (SqlCeCommand command = connection.CreateCommand())
					{
						command.CommandText = "SELECT Value FROM Configuration WHERE Name = 'Version';";

						object value = command.ExecuteScalar();

						if (value != null)
						{
							// A stored string not in Version format makes the constructor throw
							// instead of reading as not installed.
							return new Version((string)value);
						}
					}
				}

				return NotInstalled;
			}
			catch (SqlCeException ex)
			{
				//Only this error means the table doesn't exist; any other is passed on.
				//ERR:25016="The specified table does not exist."
				if (ex.NativeError != 25016)
				{
					throw;
				}
				return NotInstalled;
			}
		}

		private void SetVersion(SqlCeConnection connection)
		{
			using (SqlCeTransaction transaction = connection.BeginTransaction())
			{
				using (SqlCeCommand command = connection.CreateCommand())
				{
					// Deleting first keeps a single Version row even if one was already stored.
					command.CommandText = "DELETE FROM Configuration WHERE Name = 'Version';";
					command.ExecuteNonQuery();

					command.CommandText = "INSERT INTO Configuration (Name, Value) VALUES ('Version', @Value);";
					command.Parameters.AddWithValue("@Value", CurrentVersion.ToString());
					command.ExecuteNonQuery();

					transaction.Commit();
				}
			}
		}

		private void SetDatabaseIdentifier(SqlCeConnection connection)
		{
			using (SqlCeCommand command = connection.CreateCommand())
			{
				string id = System.Guid.NewGuid().ToString().ToUpper();
				// The ID row is inserted without a delete; this method is called only from Create,
				// once per new database.
				command.CommandText = "INSERT INTO Configuration (Name, Value) VALUES ('ID', @Value);";
				command.Parameters.AddWithValue("@Value", id);
				command.ExecuteNonQuery();
			}
		}

		private void Upgrade()
		{

		}

#endregion
	}
}

// Stand-in for RenteTo.Common, an outside library that no registry serves.
using System.Data.SqlServerCe;
using System.IO;
using System.Text;

namespace RenteTo.Common
{
	public static class SqlCeUtility
	{
		/// <summary>Runs a script of several statements, split at lines that hold only GO.</summary>
		public static void ExecuteBatch(SqlCeConnection connection, string script)
		{
			StringBuilder statement = new StringBuilder();
			using (StringReader reader = new StringReader(script + "\nGO"))
			{
				for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
				{
					if (!line.Trim().Equals("GO", System.StringComparison.OrdinalIgnoreCase))
					{
						statement.AppendLine(line);
					}
					else if (statement.ToString().Trim().Length > 0)
					{
						using (SqlCeCommand command = connection.CreateCommand())
						{
							command.CommandText = statement.ToString();
							command.ExecuteNonQuery();
						}
						statement.Length = 0;
					}
				}
			}
		}
	}
}

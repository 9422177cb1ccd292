// Stand-in for SQL Server Compact (System.Data.SqlServerCe), a Windows-only native engine: the
// work is handed on to Debian's SQLCipher library (libsqlcipher.so.0), so a vault file is a
// SQLite database encrypted with the password of its connection string.
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Data.SqlServerCe
{
	internal static class NativeMethods
	{
		private const string Library = "libsqlcipher.so.0";
		internal const int SQLITE_OK = 0;
		internal const int SQLITE_NOTADB = 26;
		internal const int SQLITE_ROW = 100;
		internal const int SQLITE_DONE = 101;
		internal const int SQLITE_INTEGER = 1;
		internal const int SQLITE_FLOAT = 2;
		internal const int SQLITE_NULL = 5;
		private const int SQLITE_OPEN_READWRITE = 0x02;
		private const int SQLITE_OPEN_CREATE = 0x04;
		private static readonly IntPtr SQLITE_TRANSIENT = new IntPtr(-1);

		[DllImport(Library)] private static extern int sqlite3_open_v2(byte[] filename, out IntPtr db, int flags, IntPtr vfs);
		[DllImport(Library)] internal static extern int sqlite3_close_v2(IntPtr db);
		[DllImport(Library)] private static extern int sqlite3_key(IntPtr db, byte[] key, int length);
		[DllImport(Library)] private static extern int sqlite3_rekey(IntPtr db, byte[] key, int length);
		[DllImport(Library)] private static extern int sqlite3_extended_errcode(IntPtr db);
		[DllImport(Library)] private static extern IntPtr sqlite3_errmsg16(IntPtr db);
		[DllImport(Library)] internal static extern int sqlite3_total_changes(IntPtr db);
		[DllImport(Library, CharSet = CharSet.Unicode)] private static extern int sqlite3_prepare16_v2(IntPtr db, string sql, int length, out IntPtr statement, IntPtr tail);
		[DllImport(Library)] internal static extern int sqlite3_step(IntPtr statement);
		[DllImport(Library)] internal static extern int sqlite3_finalize(IntPtr statement);
		[DllImport(Library)] private static extern int sqlite3_bind_parameter_index(IntPtr statement, byte[] name);
		[DllImport(Library)] private static extern int sqlite3_bind_null(IntPtr statement, int index);
		[DllImport(Library)] private static extern int sqlite3_bind_int64(IntPtr statement, int index, long value);
		[DllImport(Library, CharSet = CharSet.Unicode)] private static extern int sqlite3_bind_text16(IntPtr statement, int index, string value, int length, IntPtr destructor);
		[DllImport(Library)] internal static extern int sqlite3_column_count(IntPtr statement);
		[DllImport(Library)] private static extern IntPtr sqlite3_column_name16(IntPtr statement, int index);
		[DllImport(Library)] private static extern IntPtr sqlite3_column_decltype16(IntPtr statement, int index);
		[DllImport(Library)] internal static extern int sqlite3_column_type(IntPtr statement, int index);
		[DllImport(Library)] internal static extern long sqlite3_column_int64(IntPtr statement, int index);
		[DllImport(Library)] internal static extern double sqlite3_column_double(IntPtr statement, int index);
		[DllImport(Library)] private static extern IntPtr sqlite3_column_text16(IntPtr statement, int index);

		/// <summary>
		/// Opens the file that the connection string names, keyed with its Password. SQLCipher
		/// tries the key on the first read, so a wrong password fails here and the file is closed.
		/// A new file is written at once, so that it is encrypted from the start.
		/// </summary>
		internal static IntPtr Open(string connectionString, bool create)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			string path = Convert.ToString(builder["Data Source"]);
			if (create && File.Exists(path))
			{
				throw new SqlCeException("The database file already exists. [ " + path + " ]");
			}
			if (!create && !File.Exists(path))
			{
				throw new SqlCeException("The database file cannot be found. [ " + path + " ]");
			}

			IntPtr db;
			int flags = SQLITE_OPEN_READWRITE | (create ? SQLITE_OPEN_CREATE : 0);
			int result = sqlite3_open_v2(Utf8(path), out db, flags, IntPtr.Zero);
			try
			{
				Check(db, result);
				object password;
				if (builder.TryGetValue("Password", out password))
				{
					byte[] key = Encoding.UTF8.GetBytes(Convert.ToString(password));
					Check(db, sqlite3_key(db, key, key.Length));
				}
				Execute(db, create ? "PRAGMA user_version = 1;" : "SELECT count(*) FROM sqlite_master;");
				return db;
			}
			catch
			{
				sqlite3_close_v2(db);
				throw;
			}
		}

		internal static void Rekey(IntPtr db, string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			byte[] key = Encoding.UTF8.GetBytes(Convert.ToString(builder["Password"]));
			Check(db, sqlite3_rekey(db, key, key.Length));
		}

		internal static void Execute(IntPtr db, string sql)
		{
			IntPtr statement = Prepare(db, sql);
			try
			{
				Step(db, statement);
			}
			finally
			{
				sqlite3_finalize(statement);
			}
		}

		internal static IntPtr Prepare(IntPtr db, string sql)
		{
			IntPtr statement;
			Check(db, sqlite3_prepare16_v2(db, sql, -1, out statement, IntPtr.Zero));
			return statement;
		}

		/// <summary>Returns true while a row is at hand.</summary>
		internal static bool Step(IntPtr db, IntPtr statement)
		{
			int result = sqlite3_step(statement);
			if (result == SQLITE_ROW)
			{
				return true;
			}
			if (result != SQLITE_DONE)
			{
				Check(db, result);
			}
			return false;
		}

		internal static void Bind(IntPtr db, IntPtr statement, string name, object value)
		{
			int index = sqlite3_bind_parameter_index(statement, Utf8(name));
			if (index == 0)
			{
				return;
			}
			int result;
			if (value == null || value is DBNull)
				result = sqlite3_bind_null(statement, index);
			else if (value is bool)
				result = sqlite3_bind_int64(statement, index, (bool)value ? 1 : 0);
			else if (value is int || value is long)
				result = sqlite3_bind_int64(statement, index, Convert.ToInt64(value));
			else
			{
				// All other types are bound as invariant text, so a Guid goes in as its string and
				// a DateTime or double as text, whereas SQL Server Compact converts a parameter to
				// its column's own type.
				string text = Convert.ToString(value, Globalization.CultureInfo.InvariantCulture);
				result = sqlite3_bind_text16(statement, index, text, text.Length * 2, SQLITE_TRANSIENT);
			}
			Check(db, result);
		}

		internal static string ColumnName(IntPtr statement, int index)
		{
			return Marshal.PtrToStringUni(sqlite3_column_name16(statement, index));
		}

		internal static string ColumnDeclaredType(IntPtr statement, int index)
		{
			IntPtr type = sqlite3_column_decltype16(statement, index);
			return type == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(type).ToLowerInvariant();
		}

		internal static string ColumnText(IntPtr statement, int index)
		{
			return Marshal.PtrToStringUni(sqlite3_column_text16(statement, index));
		}

		internal static void Check(IntPtr db, int result)
		{
			if (result == SQLITE_OK)
			{
				return;
			}
			if (db != IntPtr.Zero && (sqlite3_extended_errcode(db) & 0xFF) == SQLITE_NOTADB)
			{
				throw new SqlCeException("The specified password does not match the database password.");
			}
			string message = db == IntPtr.Zero ? "SQLite error " + result : Marshal.PtrToStringUni(sqlite3_errmsg16(db));
			throw new SqlCeException(message, message.StartsWith("no such table", StringComparison.Ordinal) ? 25016 : 0);
		}

		private static byte[] Utf8(string text)
		{
			return Encoding.UTF8.GetBytes(text + "\0");
		}
	}
}

// Stand-in for SQL Server Compact (see NativeMethods.cs): a connection to one vault file.
namespace System.Data.SqlServerCe
{
	public sealed class SqlCeConnection : IDisposable
	{
		private readonly string connectionString;

		public SqlCeConnection(string connectionString)
		{
			this.connectionString = connectionString;
		}

		internal IntPtr Handle { get; private set; }

		public void Open()
		{
			Handle = NativeMethods.Open(connectionString, false);
		}

		public void Close()
		{
			if (Handle != IntPtr.Zero)
			{
				NativeMethods.sqlite3_close_v2(Handle);
				Handle = IntPtr.Zero;
			}
		}

		public SqlCeCommand CreateCommand()
		{
			return new SqlCeCommand(this);
		}

		public SqlCeTransaction BeginTransaction()
		{
			NativeMethods.Execute(Handle, "BEGIN;");
			return new SqlCeTransaction(this);
		}

		public void Dispose()
		{
			Close();
		}
	}

	/// <summary>Disposed without a commit, it rolls back.</summary>
	public sealed class SqlCeTransaction : IDisposable
	{
		private SqlCeConnection connection;

		internal SqlCeTransaction(SqlCeConnection connection)
		{
			this.connection = connection;
		}

		public void Commit()
		{
			NativeMethods.Execute(connection.Handle, "COMMIT;");
			connection = null;
		}

		public void Dispose()
		{
			if (connection != null && connection.Handle != IntPtr.Zero)
			{
				NativeMethods.Execute(connection.Handle, "ROLLBACK;");
			}
			connection = null;
		}
	}

	public sealed class SqlCeEngine : IDisposable
	{
		private readonly string connectionString;

		public SqlCeEngine(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>A new, empty, encrypted file; an existing file is refused.</summary>
		public void CreateDatabase()
		{
			NativeMethods.sqlite3_close_v2(NativeMethods.Open(connectionString, true));
		}

		/// <summary>
		/// Re-encrypts the file under the password of the new connection string; a wrong old
		/// password throws before anything is changed.
		/// </summary>
		public void Compact(string newConnectionString)
		{
			IntPtr db = NativeMethods.Open(connectionString, false);
			try
			{
				NativeMethods.Rekey(db, newConnectionString);
			}
			finally
			{
				NativeMethods.sqlite3_close_v2(db);
			}
		}

		public void Dispose()
		{
		}
	}

	public class SqlCeException : Common.DbException
	{
		public SqlCeException(string message)
			: this(message, 0)
		{
		}

		public SqlCeException(string message, int nativeError)
			: base(message)
		{
			NativeError = nativeError;
		}

		/// <summary>The engine's error number; 25016 is a missing table.</summary>
		public int NativeError { get; private set; }
	}
}

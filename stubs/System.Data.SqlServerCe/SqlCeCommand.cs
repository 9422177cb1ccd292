// Stand-in for SQL Server Compact (see NativeMethods.cs): commands, parameters and readers.
using System.Collections.Generic;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeCommand : IDisposable
	{
		private readonly SqlCeConnection connection;
		private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

		/// <summary>
		/// Here commands come only from a connection; SQL Server Compact also gives SqlCeCommand
		/// public constructors.
		/// </summary>
		internal SqlCeCommand(SqlCeConnection connection)
		{
			this.connection = connection;
		}

		public string CommandText { get; set; }

		public SqlCeParameterCollection Parameters
		{
			get { return parameters; }
		}

		/// <summary>The connection's open transaction takes in every command, so this is only kept.</summary>
		public SqlCeTransaction Transaction { get; set; }

		/// <summary>Returns the number of rows changed.</summary>
		public int ExecuteNonQuery()
		{
			int before = NativeMethods.sqlite3_total_changes(connection.Handle);
			using (SqlCeDataReader reader = ExecuteReader())
			{
				while (reader.Read())
				{
				}
			}
			return NativeMethods.sqlite3_total_changes(connection.Handle) - before;
		}

		/// <summary>The first column of the first row, or null when there is no row.</summary>
		public object ExecuteScalar()
		{
			using (SqlCeDataReader reader = ExecuteReader())
			{
				return reader.Read() ? reader.GetValue(0) : null;
			}
		}

		public SqlCeDataReader ExecuteReader()
		{
			IntPtr statement = NativeMethods.Prepare(connection.Handle, CommandText);
			try
			{
				foreach (SqlCeParameter parameter in parameters)
				{
					NativeMethods.Bind(connection.Handle, statement, parameter.ParameterName, parameter.Value);
				}
			}
			catch
			{
				NativeMethods.sqlite3_finalize(statement);
				throw;
			}
			return new SqlCeDataReader(connection.Handle, statement);
		}

		/// <summary>
		/// Does nothing here, since each reader finalizes its own statement; in SQL Server Compact,
		/// disposing a command releases its resources.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public sealed class SqlCeParameter
	{
		internal SqlCeParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public string ParameterName { get; private set; }

		public object Value { get; set; }
	}

	/// <summary>The type and size are SQL Server Compact's; SQLite binds by the value alone.</summary>
	public sealed class SqlCeParameterCollection : List<SqlCeParameter>
	{
		public SqlCeParameter Add(string parameterName, SqlDbType type)
		{
			return AddWithValue(parameterName, null);
		}

		public SqlCeParameter Add(string parameterName, SqlDbType type, int size)
		{
			return AddWithValue(parameterName, null);
		}

		public SqlCeParameter AddWithValue(string parameterName, object value)
		{
			SqlCeParameter parameter = new SqlCeParameter(parameterName, value);
			Add(parameter);
			return parameter;
		}
	}

	/// <summary>
	/// Values come back in the types of the declared columns: uniqueidentifier as Guid, bit as
	/// bool, int as int, text as string, and NULL as DBNull.
	/// </summary>
	public sealed class SqlCeDataReader : IDataRecord, IDisposable
	{
		private readonly IntPtr db;
		private IntPtr statement;

		internal SqlCeDataReader(IntPtr db, IntPtr statement)
		{
			this.db = db;
			this.statement = statement;
		}

		public bool Read()
		{
			if (statement == IntPtr.Zero)
			{
				return false;
			}
			if (NativeMethods.Step(db, statement))
			{
				return true;
			}
			Dispose();
			return false;
		}

		public int FieldCount
		{
			get { return NativeMethods.sqlite3_column_count(statement); }
		}

		public object this[int i]
		{
			get { return GetValue(i); }
		}

		public object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public string GetName(int i)
		{
			return NativeMethods.ColumnName(statement, i);
		}

		public int GetOrdinal(string name)
		{
			for (int i = 0; i < FieldCount; i++)
			{
				if (string.Equals(GetName(i), name, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			throw new IndexOutOfRangeException(name);
		}

		public object GetValue(int i)
		{
			string type = NativeMethods.ColumnDeclaredType(statement, i);
			switch (NativeMethods.sqlite3_column_type(statement, i))
			{
				case NativeMethods.SQLITE_NULL:
					return DBNull.Value;
				case NativeMethods.SQLITE_INTEGER:
					long number = NativeMethods.sqlite3_column_int64(statement, i);
					if (type == "bit") return number != 0;
					if (type == "int") return (int)number;
					return number;
				case NativeMethods.SQLITE_FLOAT:
					return NativeMethods.sqlite3_column_double(statement, i);
				default:
					string text = NativeMethods.ColumnText(statement, i);
					return type == "uniqueidentifier" ? (object)new Guid(text) : text;
			}
		}

		public int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}

		public bool IsDBNull(int i) { return GetValue(i) is DBNull; }
		public string GetString(int i) { return (string)GetValue(i); }
		public Guid GetGuid(int i) { return (Guid)GetValue(i); }
		public bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i)); }
		public byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
		public char GetChar(int i) { return Convert.ToChar(GetValue(i)); }
		public short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
		public int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
		public long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
		public float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
		public double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
		public decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }
		public DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i)); }
		/// <summary>
		/// Gives the type of the current value, which is DBNull for a null, whereas SQL Server
		/// Compact gives the column's type whatever the row holds.
		/// </summary>
		public Type GetFieldType(int i) { return GetValue(i).GetType(); }
		public string GetDataTypeName(int i) { return NativeMethods.ColumnDeclaredType(statement, i); }
		/// <summary>
		/// Reading bytes or characters in pieces throws here, though SQL Server Compact reads them
		/// from binary and text columns.
		/// </summary>
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
		public IDataReader GetData(int i) { throw new NotSupportedException(); }

		public void Dispose()
		{
			if (statement != IntPtr.Zero)
			{
				NativeMethods.sqlite3_finalize(statement);
				statement = IntPtr.Zero;
			}
		}
	}
}

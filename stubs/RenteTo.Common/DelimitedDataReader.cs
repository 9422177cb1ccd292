// Stand-in for RenteTo.Common, an outside library that no registry serves: a reader of
// comma-delimited files whose first row names the columns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RenteTo.Common
{
	public class DelimitedDataReader : IDisposable
	{
		private readonly TextReader reader;
		private readonly string[] names;
		private string[] fields = new string[0];

		public DelimitedDataReader(string filename)
		{
			reader = new StreamReader(filename);
			names = ReadRecord(reader) ?? new string[0];
		}

		/// <summary>The number of fields in the current row; a blank line has none.</summary>
		public int FieldCount
		{
			get { return fields.Length; }
		}

		public bool Read()
		{
			fields = ReadRecord(reader);
			if (fields == null)
			{
				fields = new string[0];
				return false;
			}
			return true;
		}

		public string GetName(int index)
		{
			return names[index];
		}

		public string GetString(int index)
		{
			return fields[index];
		}

		/// <summary>The column's index, ignoring case; -1 when there is no such column.</summary>
		public int GetOrdinal(string name)
		{
			return Array.FindIndex(names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
		}

		public void Dispose()
		{
			reader.Dispose();
		}

		/// <summary>
		/// Reads one record: fields split at commas, a quoted field may hold commas, line breaks
		/// and doubled quotes. Returns null at the end of the text.
		/// </summary>
		internal static string[] ReadRecord(TextReader reader)
		{
			if (reader.Peek() < 0)
			{
				return null;
			}
			List<string> record = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			bool empty = true;
			for (int c = reader.Read(); c >= 0; c = reader.Read())
			{
				if (quoted)
				{
					if (c != '"')
						field.Append((char)c);
					else if (reader.Peek() == '"')
						field.Append((char)reader.Read());
					else
						quoted = false;
					continue;
				}
				if (c == '\r' || c == '\n')
				{
					if (c == '\r' && reader.Peek() == '\n')
						reader.Read();
					break;
				}
				empty = false;
				if (c == '"')
					quoted = true;
				else if (c == ',')
				{
					record.Add(field.ToString());
					field.Length = 0;
				}
				else
					field.Append((char)c);
			}
			if (!empty)
			{
				record.Add(field.ToString());
			}
			return record.ToArray();
		}
	}
}

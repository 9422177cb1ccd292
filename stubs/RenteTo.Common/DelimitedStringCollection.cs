// Stand-in for RenteTo.Common, an outside library that no registry serves: a list of strings
// kept as one comma-delimited string, quoted as DelimitedDataReader reads it.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenteTo.Common
{
	public class DelimitedStringCollection : List<string>
	{
		public DelimitedStringCollection()
		{
		}

		/// <summary>Null or empty text gives an empty collection.</summary>
		public DelimitedStringCollection(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				AddRange(DelimitedDataReader.ReadRecord(new StringReader(text)));
			}
		}

		public override string ToString()
		{
			return string.Join(",", this.Select(Quoted));
		}

		private static string Quoted(string value)
		{
			if (value.IndexOfAny(new char[] { '"', ',', '\r', '\n' }) < 0)
				return value;
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}
	}
}

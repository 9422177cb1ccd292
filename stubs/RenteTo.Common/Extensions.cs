// Stand-in for RenteTo.Common, an outside library that no registry serves: conversions that
// the program and the vault file store call.
using System;
using System.Data;
using System.Globalization;

namespace RenteTo.Common
{
	public static class Extensions
	{
		/// <summary>Null or DBNull gives the default.</summary>
		public static string ToString(this object value, string defaultValue)
		{
			return value == null || value is DBNull ? defaultValue : value.ToString();
		}

		public static int ToInt32(this string value, int defaultValue)
		{
			int result;
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		/// <summary>Null, empty or unreadable text gives false.</summary>
		public static bool ToBoolean(this string value)
		{
			bool result;
			return bool.TryParse(value, out result) && result;
		}

		public static object ToDBValue(this Guid value)
		{
			return value == Guid.Empty ? (object)DBNull.Value : value;
		}

		public static object ToDBValue(this string value)
		{
			return value == null ? (object)DBNull.Value : value;
		}

		public static object ToDBValue(this bool value)
		{
			return value;
		}

		public static string ToString(this IDataRecord record, int index)
		{
			return record[index].ToString(string.Empty);
		}

		public static string ToString(this IDataRecord record, string name)
		{
			return record[name].ToString(string.Empty);
		}

		public static Guid ToGuid(this IDataRecord record, string name)
		{
			object value = record[name];
			return value is DBNull ? Guid.Empty : (Guid)value;
		}

		public static bool ToBoolean(this IDataRecord record, string name)
		{
			object value = record[name];
			return !(value is DBNull) && Convert.ToBoolean(value);
		}
	}
}

/*
 * Orders two strings by trying integer, then date, then IP address parsing, and falls back to
 * culture-aware, case-insensitive text order. A typed comparison is used only when both strings
 * parse as that type.
 */
using System;
using System.Net;

namespace HandyVault
{
	public class CustomSorter
	{
		public static int Compare(string textX, string textY)
		{
			int result;
			int numberX, numberY;
			DateTime dateX, dateY;
			IPAddress addressX, addressY;
			if (int.TryParse(textX, out numberX) && int.TryParse(textY, out numberY))
				result = numberX.CompareTo(numberY);
			else if (DateTime.TryParse(textX, out dateX) && DateTime.TryParse(textY, out dateY))
				result = DateTime.Compare(dateX, dateY);
			else if (IPAddress.TryParse(textX, out addressX) && IPAddress.TryParse(textY, out addressY))
				result = Compare(addressX, addressY);
			else
				result = string.Compare(textX, textY, StringComparison.CurrentCultureIgnoreCase);
			return result;
		}

		static string StripThe(string value)
		{
			if (value.IndexOf("The ", StringComparison.CurrentCultureIgnoreCase) == 0)
				return value.Substring(4);
			return value;
		}

		static int Compare(IPAddress x, IPAddress y)
		{
			byte[] bytesX = x.GetAddressBytes();
			byte[] bytesY = y.GetAddressBytes();
			return Compare(bytesX, bytesY);
		}

		static int Compare(byte[] x, byte[] y)
		{
			for (int i = 0, j = 0; i < x.Length && j < y.Length; i++, j++)
			{
				if (x[i] != y[j])
					return x[i] - y[j];
			}
			return x.Length - y.Length;
		}
	}
}

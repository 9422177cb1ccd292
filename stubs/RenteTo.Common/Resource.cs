// Stand-in for RenteTo.Common, an outside library that no registry serves.
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace RenteTo.Common
{
	public static class Resource
	{
		/// <summary>The text of an embedded resource of the calling assembly.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetString(string name)
		{
			Assembly assembly = Assembly.GetCallingAssembly();
			Stream stream = assembly.GetManifestResourceStream(name);
			if (stream == null)
			{
				throw new FileNotFoundException("No embedded resource '" + name + "' in " + assembly.GetName().Name + ".");
			}
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}
}

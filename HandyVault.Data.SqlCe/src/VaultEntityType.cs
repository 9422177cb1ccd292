using RenteTo.Common;

namespace HandyVault.Data
{
	/// <summary>
	/// What an entity of this type may show (Views), the image keys it is drawn with (Icons) and
	/// the types it may hold (Children).
	/// </summary>
	public class VaultEntityType
	{
		public string Name { get; set; }

		public DelimitedStringCollection Views { get; set; }

		public DelimitedStringCollection Icons { get; set; }

		public DelimitedStringCollection Children { get; set; }

		public string DefaultView
		{
			get { return Views.Count > 0 ? Views[0] : null; }
		}

		public string ImageKey
		{
			get { return Icons.Count > 0 ? Icons[0] : null; }
		}

		/// <summary>The second icon, else the first.</summary>
		public string SelectedImageKey
		{
			get { return Icons.Count > 1 ? Icons[1] : ImageKey; }
		}
	}
}

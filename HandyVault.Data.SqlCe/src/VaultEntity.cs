using System;

namespace HandyVault.Data
{
	/// <summary>
	/// A folder or item of a vault file. The root has no parent: its ParentID is Guid.Empty,
	/// stored as NULL.
	/// </summary>
	public class VaultEntity
	{
		public Guid EntityID { get; set; }

		public Guid ParentID { get; set; }

		public string TypeName { get; set; }

		public string Name { get; set; }

		public bool Deleted { get; set; }
	}
}

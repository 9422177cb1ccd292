namespace HandyVault.Data
{
	/// <summary>
	/// The kinds of attribute an entity keeps. Instance, Field and User are one stored kind: the
	/// named fields of an item, as the grid edits them, the list view shows them and CSV files
	/// import and export them.
	/// </summary>
	public enum AttributeType
	{
		Instance = 0,
		Field = Instance,
		User = Instance,
		/// <summary>Input maps: a page input's name to a field's name.</summary>
		Source = 1,
		/// <summary>The view chosen for an entity.</summary>
		Type = 2,
		/// <summary>List columns and widths, word wrap.</summary>
		Internal = 3,
		/// <summary>Notes, stored in chunks.</summary>
		Text = 4
	}
}

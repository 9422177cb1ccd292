/*
 * Stores the per-user layout, font, last-file and persistence choices through the
 * ApplicationSettingsBase indexer. Each property reads and writes its value under a string key and
 * casts the stored object back to its type. On first use, each value comes from its
 * DefaultSettingValue string, converted to the property's type.
 */
using System;
using System.Configuration;
using System.Drawing;

namespace HandyVault
{
	/// <summary>
	/// Configurable settings for the application
	/// </summary>
	public class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Whether to persist data between reboots
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("false")]
		public bool IsPersistant
		{
			// The key must match the property name exactly, including the spelling IsPersistant,
			// because the base class registers each setting under its property's name; renaming
			// only one side makes the indexer throw.
			get { return (bool)this["IsPersistant"]; }
			set { this["IsPersistant"] = value; }
		}

		/// <summary>
		/// The default "0,0" converts to the Point at x 0, y 0.
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("0,0")]
		public Point FormLocation
		{
			get { return (Point)this["FormLocation"]; }
			set { this["FormLocation"] = value; }
		}

		/// <summary>
		/// The default "570, 440" converts to width 570 and height 440.
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("570, 440")]
		public Size FormSize
		{
			get { return (Size)this["FormSize"]; }
			set { this["FormSize"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("187")]
		public int VerticalSplitterDistance
		{
			get { return (int)this["VerticalSplitterDistance"]; }
			set { this["VerticalSplitterDistance"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("187")]
		public int HorizontalSplitterDistance
		{
			get { return (int)this["HorizontalSplitterDistance"]; }
			set { this["HorizontalSplitterDistance"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string LastFile
		{
			get { return (string)this["LastFile"]; }
			set { this["LastFile"] = value; }
		}

		/// <summary>
		/// A font converter turns the default "Verdana,8pt" into an 8-point Verdana Font.
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("Verdana,8pt")]
		public Font TreeViewFont
		{
			get { return (Font)this["TreeViewFont"]; }
			set { this["TreeViewFont"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("Verdana,8pt")]
		public Font ListViewFont
		{
			get { return (Font)this["ListViewFont"]; }
			set { this["ListViewFont"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("Verdana,8pt")]
		public Font GridViewFont
		{
			get { return (Font)this["GridViewFont"]; }
			set { this["GridViewFont"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("Lucida Console,10pt")]
		public Font TextViewFont
		{
			get { return (Font)this["TextViewFont"]; }
			set { this["TextViewFont"] = value; }
		}
	}
}

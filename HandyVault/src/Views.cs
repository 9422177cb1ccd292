using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using HandyVault.Data;

namespace HandyVault
{
	/// <summary>
	/// Base interface for a view component
	/// </summary>
	public interface IEntityView
	{
		/// <summary>
		/// The Image List to use for item displays
		/// </summary>
		ImageList ImageList { get; set; }

		/// <summary>
		/// Gets or sets the Vault Manage class that the view depends on
		/// </summary>
		VaultManager Manager { get; set; }

        /// <summary>
        /// Gets or sets whether this view is visible.
        /// </summary>
        bool Visible { get; set; }

		#region Methods

        /// <summary>
        /// Copy the selection to the clipboard
        /// </summary>
        void Copy();

        /// <summary>
        /// Cut the selection to the clipboard
        /// </summary>
        void Cut();

		/// <summary>
		/// Pastes the contents of the clipboard to the user
		/// interface.
		/// </summary>
		void Paste();

        /// <summary>
        /// Redo the last edit to the vault
        /// </summary>
        void Redo();

		/// <summary>
		/// Selects the everything in the view.
		/// </summary>
		void SelectAll();

		/// <summary>
		/// Sets the context for the View.
		/// </summary>
		/// <param name="entity">
		/// The entity that the view context should change
		/// to.
		/// </param>
		void SetContext(VaultEntity entity);

        /// <summary>
        /// Undo the last edit to the vault
        /// </summary>
        void Undo();

		/// <summary>
		/// Updates the current context with the items under
		/// the context within the VaultManager class.
		/// </summary>
		bool UpdateContext();

		/// <summary>
		/// Updates the fonts being used in the control
		/// </summary>
		void UpdateFonts();
		#endregion
	}

	#region Event Handlers

	/// <summary>
	/// Represent all events being raised, which handle the updating of a view.
	/// </summary>
	/// <param name="sender">The object raising the event</param>
	/// <param name="e">The event arguments being passed</param>
	[SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification = "defined by class")]
	public delegate void VaultViewEventHandler(object sender, VaultViewEventArgs e);

	#endregion
}

/*
 * Event data carrying one IEntityView, set at construction and read-only afterwards.
 */
using System;

namespace HandyVault
{
	public class VaultViewEventArgs : System.EventArgs
	{
		private IEntityView view;

		public IEntityView View
		{
			get { return this.view; }
		}
		public VaultViewEventArgs(IEntityView view)
		{
			this.view = view;
		}
	}
}

/*
 * Event data that carries a VaultClient, set at construction and read-only afterwards.
 */
using System;
using HandyVault.Services;

namespace HandyVault
{
	public class FileOpenedEventArgs : EventArgs
	{
		public FileOpenedEventArgs(VaultClient client)
		{
			Client = client;
		}

		public VaultClient Client { get; private set; }
	}
}

/*
 * Event data with the ID of the changed connection, which is read-only after construction.
 */
using System;

namespace JalvaDor.Contracts.Cloud.RecentConnection
{
	public class RecentConnectionsChangedEventArgs : EventArgs
	{
		public RecentConnectionsChangedEventArgs(string connectionID)
		{
			this.ConnectionID = connectionID;
		}

		public string ConnectionID { get; }
	}
}

using System;

namespace JalvaDor.Contracts.Cloud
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

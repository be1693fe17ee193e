/*
 * Keeps a set of recent cloud connections that can be added, removed by ID and enumerated, with an
 * event for changes to that set.
 */
using System;
using System.Collections.Generic;


namespace JalvaDor.Contracts.Cloud
{
	public interface IRecentConnectionsService
	{
		void AddConnection(RecentConnectionDescriptor connection);

		void RemoveConnection(string connectionID);

		IEnumerable<RecentConnectionDescriptor> GetConnections();


		event EventHandler<RecentConnectionsChangedEventArgs> ConnectionsChanged;
	}
}

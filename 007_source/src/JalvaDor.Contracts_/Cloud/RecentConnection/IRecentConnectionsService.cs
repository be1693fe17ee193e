using System;
using System.Collections.Generic;

namespace JalvaDor.Contracts.Cloud.RecentConnection
{
    /// <summary>
    /// Provides access to the recent connections service.
    /// </summary>
    public interface IRecentConnectionsService
    {
        /// <summary>
        /// Adds a recent connection.
        /// </summary>
        /// <param name="connection">The recent connection to add.</param>
        /// <exception cref="ArgumentException">The connection with the same ID already exists.</exception>
        void AddConnection(RecentConnectionDescriptor connection);

        /// <summary>
        /// Removes a recent connection.
        /// </summary>
        /// <param name="connectionID">The connection identifier to remove.</param>
        void RemoveConnection(string connectionID);

        /// <summary>
        /// Gets all recent connections.
        /// </summary>
        /// <returns>Recent connections.</returns>
        IEnumerable<RecentConnectionDescriptor> GetConnections();

        /// <summary>
        /// Notifies an event when the connections have been change.
        /// </summary>
        event EventHandler<RecentConnectionsChangedEventArgs> ConnectionsChanged;

        /// <summary>
        /// Gets or sets the maximum count of recent connections.
        /// </summary>
        int MaxCount { get; set; }
    }
}

namespace JalvaDor.Contracts.Cloud.RecentConnection
{
    /// <summary>
    /// Provides an operating system integration for the recent connections list.
    /// </summary>
    public interface IRecentConnectionsOSIntegration
    {
        /// <summary>
        /// Notifies the operating system a new recent connection has been added.
        /// </summary>
        /// <param name="connection">New recent connection.</param>
        void NotifyAddConnection(RecentConnectionDescriptor connection);
    }
}

using System;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Cloud.Explorer
{
    /// <summary>
    /// Cloud explorer UI service.
    /// </summary>
    /// <remarks>
    /// Provides an option to display and interact with hierarchical data used in cloud connections and file synchronization
    /// (further cloud oriented data).
    /// </remarks>
    public interface ICloudExplorerService
    {
        /// <summary>
        /// Performs the necessary actions to initialize the cloud explorer back end.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Brings the cloud explorer UI to front.
        /// </summary>
        void BringUIToFront();

        /// <summary>
        /// Adds the specified cloud explorer node information provider to the specified parent node.
        /// </summary>
        /// <param name="parentNodeID">ID of the parent node the provider should be bound to.</param>
        /// <param name="provider">Node information provider.</param>
        void AddNodeProvider(string parentNodeID, ICloudExplorerNodeProvider provider);

        /// <summary>
        /// Removes the specified cloud explorer node information provider from the service.
        /// </summary>
        /// <param name="provider">Node information provider.</param>
        void RemoveNodeProvider(ICloudExplorerNodeProvider provider);

        /// <summary>
        /// Gets the currently selected node ID.
        /// </summary>
        /// <value>
        /// Currently selected node ID or <c>null</c> if no node is selected.
        /// </value>
        string SelectedNodeID { get; }

        /// <summary>
        /// Occurs when the selected node is changed.
        /// </summary>
        event EventHandler<CloudExplorerSelectedNodeChangedEventArgs> SelectedNodeChanged;

        /// <summary>
        /// Refreshes information about the node with the specified ID.
        /// </summary>
        /// <param name="nodeID">ID of the node for which the infomation sshould be refreshed.</param>
        void RefreshNode(string nodeID);

        /// <summary>
        /// Occurs when a node context menu item is being set up for display.
        /// </summary>
        /// <remarks>
        /// Use <see cref="CloudExplorerProvideNodeContextMenuEventArgs.MenuItemGroups"/> collection
        /// of the event arguments to set up additional context menu items.
        /// </remarks>
        event EventHandler<CloudExplorerProvideNodeContextMenuEventArgs> ProvideNodeContextMenu;

        /// <summary>
        /// Builds a path for the specified node.
        /// </summary>
        /// <param name="node">The node for which the path should be built.</param>
        /// <returns>The full path for the specified node.</returns>
        string BuildNodePath(ICloudExplorerNode node);

        /// <summary>
        /// Trying to get a loaded node with a given ID, if the node is not found returns null.
        /// </summary>
        /// <param name="nodeID">The node ID to find.</param>
        /// <returns>The node if the node found, null otherwise.</returns>
        ICloudExplorerNode TryGetLoadedNodeByID(string nodeID);
    }
}

using JalvaDor.Contracts.Cloud.Provider.UI;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Cloud.Explorer
{
    /// <summary>
    /// Cloud explorer node provider.
    /// </summary>
    public interface ICloudExplorerNodeProvider
    {
        /// <summary>
        /// Gets the node ID this provider is associated with.
        /// </summary>
        string ProviderNodeID { get; }

        /// <summary>
        /// Gets the node this provider is associated with.
        /// </summary>
        ICloudExplorerNode ProviderNode { get; }

        /// <summary>
        /// Gets a value which is equals to <c>true</c> if child nodes are available locally;
        /// <c>false</c> otherwise.
        /// </summary>
        /// <remarks>
        /// The value of this property depends on the underlying UI technology.
        /// Returning <c>false</c> indicates that child nodes are available remotely and expanding this node
        /// will incur UI freeze until this node is loaded.
        /// </remarks>
        bool IsChildNodesAvailableLocally { get; }

        /// <summary>
        /// Gets the child node ID set for the specified node.
        /// </summary>
        /// <param name="parentID">
        /// ID of the parent node. <c>null</c> indicates that the provider
        /// should return a set root node IDs.
        /// </param>
        /// <returns>A set of child node IDs.</returns>
        string[] GetChildNodeIDs(string parentID);

        /// <summary>
        /// Retreives a node by its unique ID.
        /// </summary>
        /// <param name="id">The node unique ID.</param>
        /// <returns>Node or <c>null</c> if there is no node corresponding to the specified ID.</returns>
        ICloudExplorerNode GetNodeByID(string id);

        /// <summary>
        /// Gets the child node ID set for the specified node asyncronously.
        /// </summary>
        /// <param name="parentID">
        /// ID of the parent node. <c>null</c> indicates that the provider
        /// should return a set root node IDs.
        /// </param>
        /// <returns>A set of child node IDs.</returns>
        Task<string[]> GetChildNodeIDsAsync(string parentID);

        /// <summary>
        /// Retreives a node by its unique ID asyncronously.
        /// </summary>
        /// <param name="id">The node unique ID.</param>
        /// <returns>Node or <c>null</c> if there is no node corresponding to the specified ID.</returns>
        Task<ICloudExplorerNode> GetNodeByIDAsync(string id);

        /// <summary>
        /// Gets providers associated with child nodes.
        /// </summary>
        /// <returns>Child providers.</returns>
        ICloudUIProvider[] GetChildProviders();
    }
}

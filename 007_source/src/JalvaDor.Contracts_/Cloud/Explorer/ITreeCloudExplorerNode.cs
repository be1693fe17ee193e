using System.Collections.Generic;

namespace JalvaDor.Contracts.Cloud.Explorer
{
    /// <summary>
    /// Tree cloud explorer node.
    /// </summary>
    public interface ITreeCloudExplorerNode : ICloudExplorerNode
    {
        /// <summary>
        /// Gets the list of child nodes for this node.
        /// </summary>
        List<ITreeCloudExplorerNode> Children { get; }

        /// <summary>
        /// Gets or sets the parent node for this node.
        /// </summary>
        ITreeCloudExplorerNode Parent { get; set; }
    }
}

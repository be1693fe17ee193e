using JalvaDor.Contracts.Files.FileSystem.Provider;
using Microsoft.WindowsAzure.Storage.File;

namespace JalvaDor.Azure.Contracts.Shares.FileSystem
{
    /// <summary> 
    /// Defines an Azure share file system provider for a specific project.
    /// </summary>
    public interface IAzureShareFileSystemProvider
        : IFileSystemProvider
        , IAsyncFileSystemProvider
    {
        /// <summary>
        /// Determines whether a given node ID corresponds to an existing file system node.
        /// </summary>
        /// <param name="nodeID">The ID of the node being checked.</param>
        /// <returns>True if the ID is of an existing file system node, false otherwise.</returns>
        new bool IsShareID(string nodeID);

        /// <summary>
        /// Determines whether a given node ID corresponds to an existing directory.
        /// </summary>
        /// <param name="nodeID">The ID of the node being checked.</param>
        /// <returns>True if the ID is of an existing directory, false otherwise.</returns>
        new bool IsDirectoryID(string nodeID);

        /// <summary>
        /// Determines whether a given node ID corresponds to a file.
        /// </summary>
        /// <param name="nodeID">The ID of the node being checked.</param>
        /// <returns>True if the ID is of a file, false otherwise.</returns>
        new bool IsFileID(string nodeID);

        /// <summary>
        /// Gets the URI of a node using its node ID.
        /// </summary>
        /// <param name="nodeID">The ID of the node getting its URI.</param>
        /// <returns>The URI of the node.</returns>
        new string GetNodeUriByID(string nodeID);

        /// <summary>
        /// Gets the share reference of the share associated with the node with a given ID.
        /// </summary>
        /// <param name="nodeID">The ID of the node to get the share reference for.</param>
        /// <returns>The share reference of the share associated with the node with a given ID.</returns>
        CloudFileShare GetShareReference(string nodeID);

        /// <summary>
        /// Gets the directory reference of the directory associated with the node with a given ID.
        /// </summary>
        /// <param name="nodeID">The ID of the node to get the directory reference for.</param>
        /// <returns>The directory reference of the directory associated with the node with a given ID.</returns>
        CloudFileDirectory GetDirectoryReference(string nodeID);

        /// <summary>
        /// Gets the file reference of the file associated with the node with a given ID.
        /// </summary>
        /// <param name="nodeID">The ID of the node to get the file reference for.</param>
        /// <returns>The file reference of the file associated with the node with a given ID.</returns>
        CloudFile GetFileReference(string nodeID);

        /// <summary>
        /// Aquires a cloud client for communication with the cloud.
        /// </summary>
        /// <returns>The client.</returns>
        CloudFileClient AquireClient();

        /// <summary>
        /// Revokes a cloud client aquired using the <see cref="AquireClient"/> method.
        /// </summary>
        /// <param name="client">The client to revoke.</param>
        void RevokeClient(CloudFileClient client);

        /// <summary>
        /// Normalizes a node ID, which means lower-casing and normalizing path separators.
        /// </summary>
        /// <param name="nodeID">The ID of the node being normalized.</param>
        /// <returns>The normalized ID of the node.</returns>
        string NormalizeID(string nodeID);

        /// <summary>
        /// Gets the ID of the first ancestor of a file system node identified by an ID that is a share.
        /// </summary>
        /// <param name="id">The ID identifying the file system node.</param>
        /// <returns>The ID of the share node.</returns>
        string GetParentShareID(string id);
    }
}

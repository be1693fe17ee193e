using JalvaDor.Contracts.Files.FileSystem.Provider;
using Microsoft.WindowsAzure.Storage.Blob;

namespace JalvaDor.Azure.Contracts.Blobs.FileSystem
{
    /// <summary> 
    /// Defines an Azure Blob file system provider for a specific project.
    /// </summary>
    public interface IAzureBlobFileSystemProvider
        : IFileSystemProvider
    {
        /// <summary>
        /// Determines whether a given node ID corresponds to an existing file system node.
        /// </summary>
        /// <param name="nodeID">The ID of the node being checked.</param>
        /// <returns>True if the ID is of an existing file system node, false otherwise.</returns>
        bool IsBlobID(string nodeID);

        /// <summary>
        /// Determines whether a given node ID corresponds to an existing directory.
        /// </summary>
        /// <param name="nodeID">The ID of the node being checked.</param>
        /// <returns>True if the ID is of an existing directory, false otherwise.</returns>
        bool IsDirectoryID(string nodeID);

        /// <summary>
        /// Determines whether a given node ID corresponds to a container.
        /// </summary>
        /// <param name="nodeID">The ID of the node being checked.</param>
        /// <returns>True if the ID is of a container, false otherwise.</returns>
        bool IsContainerID(string nodeID);

        /// <summary>
        /// Gets the URI of a node using its node ID.
        /// </summary>
        /// <param name="nodeID">The ID of the node getting its URI.</param>
        /// <returns>The URI of the node.</returns>
        string GetNodeUriByID(string nodeID);

        /// <summary>
        /// Aquires a cloud client for communication with the cloud.
        /// </summary>
        /// <returns>The client.</returns>
        CloudBlobClient AquireClient();

        /// <summary>
        /// Revokes a cloud client aquired using the <see cref="AquireClient"/> method.
        /// </summary>
        /// <param name="client">The client to revoke.</param>
        void RevokeClient(CloudBlobClient client);

        /// <summary>
        /// Gets the blob reference for a node with a given ID.
        /// </summary>
        /// <param name="nodeID">The ID of the node.</param>
        /// <returns>The blob reference.</returns>
        CloudBlob GetBlobReference(string nodeID);

        /// <summary>
        /// Gets the blob directory reference for a node with a given ID.
        /// </summary>
        /// <param name="nodeID">The ID of the node.</param>
        /// <returns>The blob directory reference.</returns>
        CloudBlobDirectory GetBlobDirectoryReference(string nodeID);

        /// <summary>
        /// Gets the container reference for a node with a given ID.
        /// </summary>
        /// <param name="nodeID">The ID of the node.</param>
        /// <returns>The container reference.</returns>
        CloudBlobContainer GetContainerReference(string nodeID);

        /// <summary>
        /// Normalizes a node ID, which means lower-casing and normalizing path separators.
        /// </summary>
        /// <param name="nodeID">The ID of the node being normalized.</param>
        /// <returns>The normalized ID of the node.</returns>
        string NormalizeID(string nodeID);

        /// <summary>
        /// Gets the ID of the first ancestor of a file system node identified by an ID that is a container.
        /// </summary>
        /// <param name="id">The ID identifying the file system node.</param>
        /// <returns>The ID of the container node.</returns>
        string GetParentContainerID(string id);

        /// <summary>
        /// Gets a file system node by its ID.
        /// </summary>
        /// <param name="id">The ID of the node.</param>
        /// <param name="requiredProperties">The regular properties that the node should have.</param>
        /// <param name="requiredAzureProperties">The Azure Blob provider specific properties that the node should have.</param>
        /// <returns>The file system node.</returns>
        new IAzureBlobFileSystemNode GetNodeByID(
            string id, FileSystemNodeProperties requiredProperties, AzureBlobFileSystemNodeProperties requiredAzureProperties);

        /// <summary>
        /// Gets a value indicating whether the account has a custom cdn endpoint.
        /// </summary>
        bool HasCdnEndpoint { get; }

        /// <summary>
        /// Tries to get the cdn uri given an absolute blob uri..
        /// </summary>
        /// <param name="blobUri">The blob uri.</param>
        /// <returns>The cdn uri or null if the cdn endpoint is unavailable.</returns>
        string TryGetCdnUri(string blobUri);
    }
}

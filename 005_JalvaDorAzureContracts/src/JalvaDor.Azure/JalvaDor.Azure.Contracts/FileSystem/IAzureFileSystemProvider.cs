using JalvaDor.Azure.Contracts.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Microsoft.WindowsAzure.Storage.Blob;

namespace JalvaDor.Azure.Contracts.FileSystem
{
    /// <summary>
    /// Azure file system provider.
    /// </summary>
    public interface IAzureFileSystemProvider : IFileSystemProvider
    {
        /// <summary>
        /// Determines whether the specified Id is a blob Id.
        /// </summary>
        /// <returns><c>true</c> if the specified Id is a blob Id; otherwise, <c>false</c>.</returns>
        /// <param name="nodeId">Node identifier.</param>
        bool IsBlobId(string nodeId);

        /// <summary>
        /// Determines whether the specified Id is a directory Id.
        /// </summary>
        /// <returns><c>true</c> if the specified Id is a directory Id; otherwise, <c>false</c>.</returns>
        /// <param name="nodeId">Node identifier.</param>
        bool IsDirectoryId(string nodeId);

        /// <summary>
        /// Determines whether the specified Id is a container Id.
        /// </summary>
        /// <returns><c>true</c> if the specified Id is a container Id; otherwise, <c>false</c>.</returns>
        /// <param name="nodeId">Node identifier.</param>
        bool IsContainerId(string nodeId);

        /// <summary>
        /// Gets the node URI by the given node Id.
        /// </summary>
        /// <returns>The node URI.</returns>
        /// <param name="nodeId">Node identifier.</param>
        string GetNodeUriById(string nodeId);

        /// <summary>
        /// Acquires an Azure client instance to work with.
        /// </summary>
        /// <returns>The client instance.</returns>
        CloudBlobClient AquireClient();

        /// <summary>
        /// Revokes the Azure client instance used by this provider after
        /// <see cref="AquireClient" />.
        /// </summary>
        /// <param name="client">The client instance used by AquireClient and to be released
        /// now.</param>
        void RevokeClient(CloudBlobClient client);

        /// <summary>
        /// Gets blob reference.
        /// </summary>
        /// <returns>The blob reference.</returns>
        /// <param name="nodeId">Node identifier.</param>
        ICloudBlob GetBlobReference(string nodeId);

        /// <summary>
        /// Gets a reference to the directory on the cloud server.
        /// </summary>
        /// <returns>The blob directory reference.</returns>
        /// <param name="nodeId">Node identifier.</param>
        CloudBlobDirectory GetBlobDirectoryReference(string nodeId);

        /// <summary>
        /// Gets a reference to the container.
        /// </summary>
        /// <returns>The container reference.</returns>
        /// <param name="nodeId">Node identifier.</param>
        CloudBlobContainer GetContainerReference(string nodeId);

        /// <summary>
        /// Checks, whether the specified container exists.
        /// </summary>
        /// <returns><c>true</c> if container exists, <c>false</c> otherwise.</returns>
        /// <param name="container">Container.</param>
        bool DoesContainerExist(CloudBlobContainer container);

        /// <summary>
        /// Checks, whether the specified blob exists.
        /// </summary>
        /// <returns><c>true</c> if the specified blob exists, <c>false</c> otherwise.</returns>
        /// <param name="blob">Blob.</param>
        bool DoesBlobExist(ICloudBlob blob);

        /// <summary>
        /// Does the blob directory exist.
        /// </summary>
        /// <returns><c>true</c> if the specified directory exists, <c>false</c> otherwise.</returns>
        /// <param name="directory">Directory.</param>
        bool DoesBlobDirectoryExist(CloudBlobDirectory directory);

        /// <summary>
        /// Validates the node Id. If the Id format is not fine, it is fixed for conforming this
        /// provider.
        /// </summary>
        /// <returns>The good enough node Id.</returns>
        /// <param name="nodeId">Node identifier.</param>
        string ValidateBlobId(string nodeId);
        string ValidateContainerId(string nodeId);

        string GetParentContainerId(string id);

        IAzureFileSystemNode[] GetChildNodes(
            string parentId,
            FileSystemChildNodeRetrievalOptions options,
            FileSystemNodeProperties requiredProperties,
            AzureFileSystemNodeProperties requiredAzureProperties);

        /// <summary>
        /// Gets the node by its Id.
        /// </summary>
        /// <returns>The node.</returns>
        /// <param name="id">Node Id.</param>
        /// <param name="requiredProperties">Required properties.</param>
        /// <param name="requiredAzureProperties">Required azure properties.</param>
        IAzureFileSystemNode GetNodeById(
            string id,
            FileSystemNodeProperties requiredProperties,
            AzureFileSystemNodeProperties requiredAzureProperties);

        /// <summary>
        /// Gets a value indicating whether this provider has configured a CDN end-point.
        /// </summary>
        /// <value><c>true</c> if has CDN endpoint; otherwise, <c>false</c>.</value>
        bool HasCdnEndpoint
        {
            get;
        }

        /// <summary>
        /// Tries to get the CDN URI for the given blob.
        /// </summary>
        /// <returns>The CDN URI or <c>null</c>.</returns>
        /// <param name="blobUri">Blob URI.</param>
        string TryGetCdnUri(string blobUri);
    }
}

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using global::Amazon.S3;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Represents an abstraction of the amazon file system.
    /// The implementation may be either local or remote.
    /// </summary>
    public interface IAmazonFileSystemProvider : IFileSystemProvider
    {
        /// <summary>
        /// Aquires a client.
        /// </summary>
        IAmazonS3 AquireClient();

        /// <summary>
        /// Revokes a client.
        /// </summary>
        /// <param name="client">The client.</param>
        void RevokeClient(IAmazonS3 client);
        
        /// <summary>
        /// Retrieves account's canonical ID.
        /// </summary>
        string AccountCanonicalId
        {
            get;
        }

        /// <summary>
        /// Retrieves child nodes.
        /// </summary>
        /// <param name="parentID">Parent ID.</param>
        /// <param name="options">Options. Determines which nodes should be included, optimizes property promotion.</param>
        /// <param name="requiredProperties">Required properties. Active properties will be retrieved first for inclusion/exclusion evaluation.</param>
        /// <param name="requiredAzureProperties">Required properties. Active properties will be retrieved first for inclusion/exclusion evaluation.</param>
        /// <param name="includeDeleted">Include deleted objects.</param>
        IEnumerable<IAmazonFileSystemNode> GetChildNodes(string parentID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties requiredProperties, AmazonFileSystemNodeProperties requiredAzureProperties, bool includeDeleted);

        /// <summary>
        /// Retrieves a fileSystem node by its ID.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="requiredProperties">Required properties. Active properties will be retrieved first for inclusion/exclusion evaluation.</param>
        /// <param name="requiredAzureProperties">Required properties. Active properties will be retrieved first for inclusion/exclusion evaluation.</param>
        IAmazonFileSystemNode GetNodeByID(string id, FileSystemNodeProperties requiredProperties, AmazonFileSystemNodeProperties requiredAzureProperties);
 
        /// <summary>
        /// Retrieves a fileSystem node by its ID.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="requiredProperties">Required properties. Active properties will be retrieved first for inclusion/exclusion evaluation.</param>
        /// <param name="requiredAzureProperties">Required properties. Active properties will be retrieved first for inclusion/exclusion evaluation.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IAmazonFileSystemNode> GetNodeByIDAsync(string id, FileSystemNodeProperties requiredProperties, AmazonFileSystemNodeProperties requiredAzureProperties, CancellationToken cancellationToken = default(CancellationToken));

         
        /// <summary>
        /// Retrieves object name.
        /// </summary>
        /// <param name="fileNodeID">File node ID.</param>
        AmazonFileSystemObjectName GetObjectName(string fileNodeID);

        /// <summary>
        /// Retrieves parent bucket ID.
        /// </summary>
        /// <param name="childNodeID">Child node ID.</param>
        string GetParentBucketID(string childNodeID);


        /// <summary>
        /// Retrieves all children version IDs.
        /// </summary>
        /// <param name="parentNodeID">Parent node ID.</param>
        IEnumerable<string> GetAllChildrenVersionIDs(string parentNodeID);

        /// <summary>
        /// Retrieves all file versions.
        /// </summary>
        /// <param name="fileNodeID">File node ID.</param>
        /// <param name="additionalProperties">Additional properties.</param>
        IEnumerable<IAmazonFileSystemNode> GetFileVersions(string fileNodeID, FileSystemNodeProperties additionalProperties = FileSystemNodeProperties.None);

        /// <summary>
        /// Retrieves versionless node ID.
        /// </summary>
        /// <param name="idWithVersion">ID including the version.</param>
        string GetVersionlessNodeID(string idWithVersion);
    }
}

using JalvaDor.Contracts.Projects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
    public interface IFileSystemProvider
    {
        IProject Project { get; }
        string ServiceName { get; }

        /// <summary>
        /// Gets a root node ID.
        /// </summary>
        string RootNodeID { get; }

        /// <summary>
        /// Gets a parent node ID.
        /// </summary>
        /// <param name="childID">A child node ID.</param>
        /// <returns>A parent node ID or <c>null</c> if node can not have a parent.</returns>
        string GetParentNodeID(string childID);

        /// <summary>
        /// Gets a collection of child IDs.
        /// </summary>
        /// <param name="parentID">A parent node ID.</param>
        /// <param name="options">Options of child node retrieval.</param>
        /// <returns>A collection of child IDs.</returns>
        IEnumerable<string> GetChildNodeIDs(string parentID, FileSystemChildNodeRetrievalOptions options);

        string GetNodeIDComparisonKey(string nodeID, IDComparisonType comparisonType = IDComparisonType.Default);

		string GetNodeIDFromPath(string path, FileSystemNodeType nodeType);

        IFileSystemNode GetNodeByID(string id, FileSystemNodeProperties requiredProperties);

        /// <summary>
        /// Gets file system nodes.
        /// </summary>
        /// <param name="parentID">Parent ID.</param>
        /// <param name="options">Options of child node retrieval.</param>
        /// <param name="requiredProperties">Properties that file system node must provide.</param>
        /// <returns>A collection of nodes.</returns>
        IEnumerable<IFileSystemNode> GetChildNodes(string parentID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties requiredProperties);

        bool DoesNodeExist(string nodeID);
        ISet<string> GetExistingNodeIDs(IEnumerable<string> nodeIDsToCheck);
		bool IsPathRooted(string path);
		string GetAbsolutePathFromRelativePath(string containerPath, string relativePath);
        string GetRelativePathFromAbsolutePath(string containerPath, string absolutePath);
		StringComparison PathComparisonType { get; }
        char DirectorySeparatorChar { get; }
        string NormalizePath(string path);

        Task<Stream> OpenFileForReadingAsync(FileReadingParameters parameters, CancellationToken cancellationToken = default);
        Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync(string fileNodeID, CancellationToken cancellationToken = default);

        string GetRootNodeID();
        string GetNewContainerName(string parentID, uint index);
        string GetDuplicatedNodeID(string nodeID, uint index);
    }
}

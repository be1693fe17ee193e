using System.Collections.Generic;
using System.IO;

namespace JalvaDor.Contracts.FileSystem.Provider
{
    /// <summary>
    /// The file system provider interface.
    /// </summary>
    public interface IFileSystemProvider
    {
        /// <summary>
        /// Tests the connection to the remote file system.
        /// This method is not called by other components of the application automatically.
        /// If it is needed, consumers must call it explicitly.
        /// </summary>
        void TestConnection();

        /// <summary>
        /// Gets the project.
        /// </summary>
        Projects.IProject Project { get; }


        /// <summary>
        /// Gets the root node id.
        /// </summary>
        /// <returns>The root node id.</returns>
        string GetRootNodeID();

        /// <summary>
        /// Gets the ids of child nodes for a given node id.
        /// </summary>
        /// <param name="parentID">The parent id.</param>
        /// <param name="options">Provides options for retrieving child ids.</param>
        /// <returns>The child ids.</returns>
        string[] GetChildNodeIDs(string parentID, FileSystemChildNodeRetrievalOptions options);

        /// <summary>
        /// Gets the the parent node id.
        /// </summary>
        /// <param name="childID">The child id.</param>
        /// <returns>The parent id.</returns>
        string GetParentNodeID(string childID);

        /// <summary>
        /// Gets the nodes by parent id.
        /// </summary>
        /// <param name="parentID">The parent id.</param>
        /// <param name="options">The options.</param>
        /// <param name="requiredProperties">The required properties.</param>
        /// <returns></returns>
        IFileSystemNode[] GetChildNodes(string parentID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties requiredProperties);

        /// <summary>
        /// Gets the node by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="requiredProperties">The required properties.</param>
        /// <returns></returns>
        IFileSystemNode GetNodeByID(string id, FileSystemNodeProperties requiredProperties);

        /// <summary>
        /// Converts a node id into an case-sensitive key used to compare nodes within a project.
        /// </summary>
        /// <param name="nodeID">The node id.</param>
        /// <param name="comparisonType">The optional comparison type.</param>
        /// <returns>The node comparison key.</returns>
        string GetNodeIDComparisonKey(string nodeID, IDComparisonType comparisonType = IDComparisonType.Default);


        /// <summary>
        /// Gets a value indicating whether a node exists.
        /// </summary>
        /// <param name="nodeID">The node id.</param>
        /// <returns>A value indicating whether a node exists.</returns>
        bool DoesNodeExist(string nodeID);

        /// <summary>
        /// Gets a set of existing node ids out of a given set based on the node id comparison of the provider.
        /// </summary>
        /// <param name="nodeIDsToCheck">The ids of nodes to be checked.</param>
        /// <returns>The set of existing node ids.</returns>
        ISet<string> GetExistingNodeIDs(string[] nodeIDsToCheck);

        /// <summary>
        /// Gets the absolute node path from a container path and a path relative to the container.
        /// </summary>
        /// <param name="containerPath">The path to the container.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <returns>The absolute path - usually combination of the container path and the specified relative path.</returns>
        string GetAbsolutePathFromRelativePath(string containerPath, string relativePath);

        /// <summary>
        /// Gets the node path relative to its container from an absolute path.
        /// </summary>
        /// <param name="containerPath">The container path.</param>
        /// <param name="absolutePath">The absolute path.</param>
        /// <returns></returns>
        string GetRelativePathFromAbsolutePath(string containerPath, string absolutePath);

        /// <summary>
        /// Attempts to convert a path to a node id of specified node type.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="nodeType">The expected type of the node.</param>
        /// <returns>The node id.</returns>
        string GetNodeIDFromPath(string path, FileSystemNodeType nodeType);

        /// <summary>
        /// Gets a value indicating whether a path is rooted.
        /// This method does not check the existence of the path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>A value indicating whether a path is rooted.</returns>
        bool IsPathRooted(string path);

        /// <summary>
        /// Opens a file for reading.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The stream.</returns>
        Stream OpenFileForReading(FileReadingParameters parameters);

        /// <summary>
        /// Gets the file reading support information.
        /// </summary>
        /// <param name="fileNodeID">The file id.</param>
        /// <returns>The file reading support information.</returns>
        FileReadingSupportInfo GetFileReadingSupportInfo(string fileNodeID);

        /// <summary>
        /// Tests the ability of the provider to read file content.
        /// </summary>
        /// <param name="fileNodeID">The file id.</param>
        void TestCanReadFromFile(string fileNodeID);

        /// <summary>
        /// Gets the directory separator as used by the file system.
        /// </summary>
        char DirectorySeparator { get; }


        /// <summary>
        /// Gets the a value indicative if nodes that are of the container type are stored in and linked to their parent container using certain format.
        /// </summary>
        bool DirectoriesAreReal { get; }


        /// <summary>
        /// Normalizes a path.
        /// </summary>
        /// <param name="path">The path to normalize.</param>
        /// <returns>The normalized path.</returns>
        string NormalizePath(string path);

        /// <summary>
        /// Validates a path.
        /// </summary>
        /// <param name="path">The path to validate.</param>
        /// <returns>The validated path.</returns>
        string ValidatePath(string path);

        /// <summary>
        /// Gets the allowed file node types for content under a parent file node.
        /// </summary>
        /// <param name="parentFileNodeID">The parent file node id.</param>
        /// <returns>The allowed node types.</returns>
        FileSystemNodeType GetAllowedContentNodeTypes(string parentFileNodeID);

        /// <summary>
        /// Gets a name indended to be used for an automatically created container under a given parent.
        /// </summary>
        /// <param name="parentID">The parent container node id.</param>
        /// <param name="index">The new container index.</param>
        /// <returns>The new container name.</returns>
        string GetNewContainerName(string parentID, uint index);


        /// <summary>
        /// Gets the id of a node that is a duplicate of a node referred to by a given node id.
        /// </summary>
        /// <param name="nodeID">The node id.</param>
        /// <param name="index">The index of the duplicate.</param>
        /// <returns>The duplicated node id.</returns>
        string GetDuplicatedNodeID(string nodeID, uint index);
    }
}

using System.Collections.Generic;
using System.IO;

namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemProvider
    {
        string GetRootNodeId();
        string[] GetChildNodeIds(string parentId, FileSystemChildNodeRetreivalOptions options);
        string GetParentNodeId(string childId);
        IFileSystemNode[] GetChildNodes(string parentId, FileSystemChildNodeRetreivalOptions options, FileSystemNodeProperties requiredProperties);
        IFileSystemNode GetNodeById(string id, FileSystemNodeProperties requiredProperties);
        bool DoesNodeExist(string nodeId);
        ISet<string> GetExistingNodeIds(string[] nodeIdsToCheck);
        string GetAbsolutePathFromRelativePath(string containerPath, string relativePath);
        string GetRelativePathFromAbsolutePath(string containerPath, string absolutePath);
        string GetNodeIdFromPath(string path, FileSystemNodeType nodeType);

        string StorageConnectionString { get; }
        bool IsPathRooted(string path);

        Stream OpenFileForReading(FileReadingParameters parameters);
        FileReadingSupportInfo GetFileReadingSupportInfo(string fileNodeId);

        void TestCanReadFromFile(string fileNodeId);

        char DirectorySeparator { get; }

        //Given a path string which can contain standard or non-standard separators, returns the path
        //with just standard separators.
        string NormalizePath(string path);

        //Allows you to check that the path structure is valid + remove redundant separators and all plus path prefix will be removed if it is found
        string ValidatePath(string path);

        string GetKeyForComparisonFromNodeId(string nodeId);
    }
}

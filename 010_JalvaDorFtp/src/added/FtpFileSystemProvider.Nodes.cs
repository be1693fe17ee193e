// Added: the other half of FtpFileSystemProvider (src/Ftp/FtpFileSystemProvider.cs), lost from the first commit:
// listing (direct or all children), a node by its ID, existence, directory creation, the root ID.
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Rebex.Net;

internal sealed partial class FtpFileSystemProvider
{
    const FileSystemNodeProperties RemoteProperties = FileSystemNodeProperties.Size | FileSystemNodeProperties.LastModificationTimeUtc;

    public string GetRootNodeID()
    {
        return RootNodeID;
    }

    /// <summary>The children of a directory; with AllChildren the whole tree, each directory before its contents.</summary>
    IEnumerable<IFileSystemNode> QueryChildNodes(string nodeID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties)
    {
        var directory = FileNodeInfo.Parse(nodeID);
        if (directory == null || !directory.GetDirectory())
            throw new ArgumentException("Not a directory: " + nodeID, nameof(nodeID));

        var typeFilter = options.NodeTypeFilter == FileSystemNodeType.None ? FileSystemNodeType.All : options.NodeTypeFilter;
        var result = new List<IFileSystemNode>();
        ExecuteWithRetry(client => { result.Clear(); List(client, directory.GetPath(), options.RetrievalMode != FileSystemChildNodeRetrievalMode.DirectChildrenOnly, result); }, false);
        return result.Where(n => (n.NodeType & typeFilter) != 0).ToList();
    }

    static void List(IFtp client, string path, bool recursive, List<IFileSystemNode> result)
    {
        foreach (var item in client.GetItems(path))
        {
            var node = item.ToNode();
            result.Add(node);
            if (recursive && item.IsDirectory)
                List(client, item.Path, true, result);
        }
    }

    public IFileSystemNode GetNodeByID(string nodeID, FileSystemNodeProperties properties)
    {
        var info = FileNodeInfo.Parse(nodeID);
        if (info == null)
            throw new ArgumentException("Not an FTP node ID: " + nodeID, nameof(nodeID));

        string path = info.GetPath();
        if (path == "/" || info.GetDirectory() || (properties & RemoteProperties) == 0 || (info.GetSize() != null && info.GetModified() != null))
        {
            // what the ID tells is enough (a listed node's ID carries its flags, size and date)
            var node = new FtpNode
            {
                ID = nodeID,
                Path = info.GetDirectory() && path != "/" ? path + "/" : path,
                Name = path == "/" ? string.Empty : path.Substring(path.LastIndexOf('/') + 1),
                NodeType = info.GetDirectory() ? FileSystemNodeType.Container : FileSystemNodeType.File,
                Size = info.GetSize(),
                LastModificationTimeUtc = info.GetModified()
            };
            node.SetReadOnly(info.GetFlagged());
            node.SetHidden(info.GetMarked());
            node.Attributes = node.GetHidden() ? FileSystemNodeAttributes.None : FileSystemNodeAttributes.Readonly;
            return node;
        }

        return ExecuteWithRetry(client => client.GetInfo(path)).ToNode();
    }

    public bool DoesNodeExist(string nodeID)
    {
        if (nodeID == RootNodeID)
            return true;
        return ExecuteWithRetry(client => NodeExists(client, nodeID));
    }

    public string CreateDirectory(string nodeID)
    {
        string path = FileNodeInfo.Parse(nodeID).GetPath();
        ExecuteWithRetry(client =>
        {
            if (!client.DirectoryExists(path))
                client.CreateDirectory(path);
        }, false);
        return GetNodeIDFromPath(path, FileSystemNodeType.Container);
    }
}

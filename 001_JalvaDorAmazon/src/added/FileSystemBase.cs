// Missing from the first commit: the base class AmazonFileSystemProvider derives from, written after 009's
// FileSystemProviderBase (internal there), with the hooks the Amazon provider overrides.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

/// <summary>
/// The base implementation of a file system provider whose paths are separated by '/'.
/// </summary>
internal abstract class FileSystemBase : IFileSystemProvider, IFileSystemContextInfoProvider
{
	public abstract IProject Project { get; }

	public abstract string ServiceName { get; }

	public abstract string GetParentNodeID(string id);

	public abstract IFileSystemNode GetNodeByID(string id, FileSystemNodeProperties properties);

	public abstract IEnumerable<IFileSystemNode> GetChildNodes(string id, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties);

	public abstract bool DoesNodeExist(string id);

	public abstract string GetNodeIDFromPath(string path, FileSystemNodeType nodeType);

	public abstract Task<Stream> OpenFileForReadingAsync(FileReadingParameters parameters, CancellationToken cancellationToken = default(CancellationToken));

	public abstract Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync(string id, CancellationToken cancellationToken = default(CancellationToken));

	public abstract FileSystemNodeType GetAllowedChildNodeTypes(string id);

	public abstract bool CanDeleteNonEmpty(string id);

	public abstract string GetChildFileTerm(string parentNodeID, TermCompositionFlags flags = TermCompositionFlags.None);

	public abstract string GetChildContainerTerm(string parentNodeID, TermCompositionFlags flags = TermCompositionFlags.None);

	public abstract string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters);

	/// <summary>Gets the root node of the file system.</summary>
	protected abstract IFileSystemNode RootFileSystemNode { get; }

	/// <summary>Gets the address of the service behind the file system.</summary>
	protected abstract Uri NodeSystemServiceRoot { get; }

	string IFileSystemProvider.RootNodeID => GetRootNodeID();

	public string GetRootNodeID() => RootFileSystemNode.ID;

	protected bool IsRootNode(string id) => string.Equals(id, GetRootNodeID(), StringComparison.Ordinal);

	/// <summary>Gives the rest of <paramref name="s"/> after <paramref name="prefix"/>, or null when it does not start with it.</summary>
	public static string EliminatePrefix(string s, string prefix)
	{
		if (s != null && s.StartsWith(prefix, StringComparison.Ordinal))
			return s.Substring(prefix.Length);

		return null;
	}

	public virtual IEnumerable<string> GetChildNodeIDs(string id, FileSystemChildNodeRetrievalOptions options) => GetChildNodes(id, options, FileSystemNodeProperties.ID).Select(x => x.ID);

	public virtual string GetNodeIDComparisonKey(string nodeID, IDComparisonType comparisonType = IDComparisonType.Default) => nodeID;

	public virtual ISet<string> GetExistingNodeIDs(IEnumerable<string> ids) => new HashSet<string>(ids.Where(DoesNodeExist), StringComparer.Ordinal);

	public virtual char DirectorySeparatorChar => '/';

	public virtual StringComparison PathComparisonType => StringComparison.Ordinal;

	public bool IsRecycleBinSupported => false;

	public virtual string GetAbsolutePathFromRelativePath(string basePath, string path)
	{
		var separator = DirectorySeparatorChar.ToString();
		if (string.IsNullOrEmpty(basePath) || basePath == separator)
			return path.TrimStart(DirectorySeparatorChar);

		return basePath.TrimEnd(DirectorySeparatorChar) + separator + path.TrimStart(DirectorySeparatorChar);
	}

	public virtual string GetRelativePathFromAbsolutePath(string basePath, string path)
	{
		var prefix = basePath.TrimEnd(DirectorySeparatorChar) + DirectorySeparatorChar;
		return EliminatePrefix(path, prefix) ?? path;
	}

	public virtual bool IsPathRooted(string path) => path.StartsWith(DirectorySeparatorChar.ToString(), StringComparison.Ordinal);

	public virtual string NormalizePath(string path)
	{
		if (string.IsNullOrEmpty(path))
			return RootFileSystemNode.Path;

		return path.Replace('\\', DirectorySeparatorChar);
	}

	public virtual string ValidatePath(string path) => null;

	public virtual string GetNewContainerName(string parentNodeID, uint copyIndex)
	{
		if (IsRootNode(parentNodeID))
			return null;

		return copyIndex <= 1 ? "New folder" : string.Format("New folder ({0})", copyIndex);
	}

	public virtual string GetDuplicatedNodeID(string nodeID, uint copyIndex)
	{
		var parentNodeID = GetParentNodeID(nodeID);
		var node = GetNodeByID(nodeID, FileSystemNodeProperties.Name | FileSystemNodeProperties.Type);

		// Files keep their extension after the suffix.
		int i = node.Name.Length;
		if (node.NodeType == FileSystemNodeType.File)
		{
			i = node.Name.LastIndexOf('.');
			if (i <= 0)
				i = node.Name.Length;
		}

		var suffix = copyIndex <= 1 ? " - Copy" : string.Format(" - Copy ({0})", copyIndex);
		var relativePath = node.Name.Insert(i, suffix);

		var parentPath = GetNodeByID(parentNodeID, FileSystemNodeProperties.Path).Path;
		return GetNodeIDFromPath(GetAbsolutePathFromRelativePath(parentPath, relativePath), node.NodeType);
	}

	public virtual bool CanOpen(string nodeID) => true;

	public virtual bool CanRename(string nodeID) => true;

	public virtual bool CanCreateChildDirectory(string nodeID) => true;

	public virtual bool CanDeleteChildren(string nodeID) => true;

	public virtual bool CanReadFrom(string nodeID) => true;

	public virtual string GetFileSystemNodeTerm(string nodeID, TermCompositionFlags flags = TermCompositionFlags.None)
	{
		var parentNodeID = GetParentNodeID(nodeID);

		if (GetNodeByID(nodeID, FileSystemNodeProperties.Type).NodeType == FileSystemNodeType.File)
			return GetChildFileTerm(parentNodeID, flags);
		else
			return GetChildContainerTerm(parentNodeID, flags);
	}
}

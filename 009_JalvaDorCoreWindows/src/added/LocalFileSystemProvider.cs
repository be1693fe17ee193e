// Added: the local disk as a file system provider ("This computer"), written from its callers and FileSystemProviderBase.
// A node ID is the full local path; the root is the computer (ID ""), whose children are the ready drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

internal sealed class LocalFileSystemProvider : FileSystemProviderBase, ILocalFileSystemProvider
{
	static readonly LocalFileSystemNode s_Root = new LocalFileSystemNode { ID = "", Name = "This computer", Path = "", NodeType = FileSystemNodeType.Container };

	public override IProject Project => SolutionRootItem.bdd();

	public override string ServiceName => null;

	protected override IFileSystemNode GetRootNode() => s_Root;

	protected override string GetDirectorySeparator() => Path.DirectorySeparatorChar.ToString();

	public override StringComparison PathComparisonType => Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

	static bool IsDriveRoot(string path) => string.Equals(Path.GetPathRoot(path), path, StringComparison.OrdinalIgnoreCase);

	public override string GetParentNodeID(string id)
	{
		if (string.IsNullOrEmpty(id))
			return null;
		return IsDriveRoot(id) ? RootNodeID : Path.GetDirectoryName(id);
	}

	public override string GetNodeIDFromPath(string path, FileSystemNodeType nodeType)
	{
		if (string.IsNullOrEmpty(path))
			return RootNodeID;
		var full = Path.GetFullPath(path);
		return IsDriveRoot(full) ? full : full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
	}

	public override string GetAbsolutePathFromRelativePath(string basePath, string path) => Path.GetFullPath(Path.Combine(basePath, path));

	public override string GetRelativePathFromAbsolutePath(string basePath, string path)
	{
		var prefix = basePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		return path.StartsWith(prefix, PathComparisonType) ? path.Substring(prefix.Length) : path;
	}

	public override bool IsPathRooted(string path) => Path.IsPathRooted(path);

	public override string NormalizePath(string path) => string.IsNullOrEmpty(path) ? path : path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

	public override string ValidatePath(string path) => path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 ? "The path contains characters that are not allowed." : null;

	public override IFileSystemNode GetNodeByID(string id, FileSystemNodeProperties properties) => GetNodeByID(id, properties, LocalFileSystemNodeProperties.None);

	public ILocalFileSystemNode GetNodeByID(string id, FileSystemNodeProperties requiredProperties, LocalFileSystemNodeProperties requiredLocalProperties)
	{
		if (id == null)
			throw new ArgumentNullException(nameof(id));
		if (id.Length == 0)
			return s_Root;
		FileSystemInfo info = Directory.Exists(id) ? new DirectoryInfo(id) : (FileSystemInfo)new FileInfo(id);
		return CreateNode(info, requiredLocalProperties);
	}

	LocalFileSystemNode CreateNode(FileSystemInfo info, LocalFileSystemNodeProperties localProperties)
	{
		var isDirectory = info is DirectoryInfo;
		var id = GetNodeIDFromPath(info.FullName, isDirectory ? FileSystemNodeType.Container : FileSystemNodeType.File);
		var node = new LocalFileSystemNode
		{
			ID = id,
			Path = id,
			Name = IsDriveRoot(id) ? id : info.Name,
			NodeType = isDirectory ? FileSystemNodeType.Container : FileSystemNodeType.File,
		};
		if (info.Exists)
		{
			node.Size = isDirectory ? (long?)null : ((FileInfo)info).Length;
			node.CreationTimeUtc = info.CreationTimeUtc;
			node.LastModificationTimeUtc = info.LastWriteTimeUtc;
			var attributes = info.Attributes;
			if ((attributes & FileAttributes.Hidden) != 0) node.Attributes |= FileSystemNodeAttributes.Hidden;
			if ((attributes & FileAttributes.System) != 0) node.Attributes |= FileSystemNodeAttributes.System;
			if ((attributes & FileAttributes.ReadOnly) != 0) node.Attributes |= FileSystemNodeAttributes.Readonly;
		}
		if ((localProperties & LocalFileSystemNodeProperties.DriveInfo) != 0)
		{
			var drive = new DriveInfo(Path.GetPathRoot(id));
			node.SetDriveInfo(new LocalDriveInfo { IsReady = drive.IsReady, DriveType = ToLocalDriveType(drive.DriveType) });
		}
		return node;
	}

	static LocalDriveType ToLocalDriveType(DriveType type)
	{
		switch (type)
		{
			case DriveType.Fixed: return LocalDriveType.Fixed;
			case DriveType.CDRom: return LocalDriveType.CDRom;
			case DriveType.Removable: return LocalDriveType.Removable;
			case DriveType.Network: return LocalDriveType.Network;
			case DriveType.Ram: return LocalDriveType.Ram;
			default: return LocalDriveType.None;
		}
	}

	public override IEnumerable<IFileSystemNode> GetChildNodes(string id, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties)
	{
		if (id == null)
			throw new ArgumentNullException(nameof(id));
		options = options ?? FileSystemChildNodeRetrievalOptions.Default;
		IEnumerable<FileSystemInfo> infos;
		if (id.Length == 0)
			infos = DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => d.RootDirectory);
		else
		{
			var directory = new DirectoryInfo(id);
			var pattern = string.IsNullOrEmpty(options.FilterPattern) ? "*" : options.FilterPattern;
			infos = options.RetrievalMode == FileSystemChildNodeRetrievalMode.DirectChildrenOnly
				? directory.EnumerateFileSystemInfos(pattern)
				: directory.EnumerateFileSystemInfos(pattern, SearchOption.AllDirectories);
			if ((options.Flags & FileSystemChildNodeRetrievalFlags.Hidden) == 0)
				infos = infos.Where(i => (i.Attributes & FileAttributes.Hidden) == 0);
			if ((options.Flags & FileSystemChildNodeRetrievalFlags.System) == 0)
				infos = infos.Where(i => (i.Attributes & FileAttributes.System) == 0);
		}
		var filter = options.NodeTypeFilter;
		return infos
			.Where(i => filter == FileSystemNodeType.None || (filter & (i is DirectoryInfo ? FileSystemNodeType.Container : FileSystemNodeType.File)) != 0)
			.Select(i => (IFileSystemNode)CreateNode(i, LocalFileSystemNodeProperties.None));
	}

	public override bool DoesNodeExist(string id) => id != null && (id.Length == 0 || File.Exists(id) || Directory.Exists(id));

	public override Task<Stream> OpenFileForReadingAsync(FileReadingParameters parameters, CancellationToken cancellationToken = default(CancellationToken)) =>
		Task.FromResult<Stream>(new FileStream(parameters.FileNodeID, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, 65536, true));

	public override Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync(string id, CancellationToken cancellationToken = default(CancellationToken))
	{
		var info = new FileInfo(id);
		return Task.FromResult(new FileReadingSupportInfo { StreamSupportsSeek = true, FileSize = info.Length, LastModificationTimeUtc = info.LastWriteTimeUtc, ReadFailureIsCritical = true });
	}

	public override FileSystemNodeType GetAllowedChildNodeTypes(string id) => id.Length == 0 ? FileSystemNodeType.Container : FileSystemNodeType.All;

	public override bool CanDeleteNonEmpty(string id) => true;

	public override bool CanRename(string nodeID) => nodeID.Length > 0 && !IsDriveRoot(nodeID);

	public override bool CanCreateChildDirectory(string nodeID) => nodeID.Length > 0;

	public override bool CanDeleteChildren(string nodeID) => nodeID.Length > 0;

	public override string GetChildFileTerm(string parentNodeID, TermCompositionFlags flags = 0) => (flags & TermCompositionFlags.Plural) != 0 ? "files" : "file";

	public override string GetChildContainerTerm(string parentNodeID, TermCompositionFlags flags = 0) =>
		parentNodeID.Length == 0 ? ((flags & TermCompositionFlags.Plural) != 0 ? "drives" : "drive") : ((flags & TermCompositionFlags.Plural) != 0 ? "folders" : "folder");

	public override string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters)
	{
		var name = parameters.NodeName;
		if (string.IsNullOrWhiteSpace(name) || name == "." || name == "..")
			return "The name cannot be empty.";
		if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
			return "A name cannot contain any of the following characters: \\ / : * ? \" < > |";
		return null;
	}
}

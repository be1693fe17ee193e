using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gapotchenko.FX.Collections.Async;
using Gapotchenko.FX.Threading.Async;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

/// <summary>
/// The base implementation of a file system provider.
/// </summary>
abstract partial class FileSystemProviderBase : IFileSystemProvider, IFileSystemContextInfoProvider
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

	public abstract string GetChildFileTerm(string parentNodeID, TermCompositionFlags flags = 0);

	public abstract string GetChildContainerTerm(string parentNodeID, TermCompositionFlags flags = 0);

	public abstract string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters);

	private readonly string[] m_PathSlashPrefixes = new string[]
	{
		StringResolver.GetString(-1741632645),
		StringResolver.GetString(-1741632659),
		StringResolver.GetString(-1741632674),
		StringResolver.GetString(-1741632687),
		StringResolver.GetString(-1741632701),
		StringResolver.GetString(-1741632716),
		StringResolver.GetString(-1741632730),
		StringResolver.GetString(-1741632744)
	};

	/// <summary>
	/// Gets the root node identifier.
	/// </summary>
	/// <value>
	/// The root node identifier.
	/// </value>
	public virtual string RootNodeID => GetRootNode().ID;

	/// <summary>
	/// <para>
	/// Determines whether the specified node is the root one.
	/// </para>
	/// </summary>
	/// <param name="id">The node identifier.</param>
	/// <returns>
	/// <c>true</c> if specified node is the root one; otherwise, <c>false</c>.
	/// </returns>
	protected virtual bool IsRootNodeID(string id) => string.Equals(id, RootNodeID, System.StringComparison.Ordinal);

	static protected string TrimPrefix(string s, string substring)
	{
		if (s.StartsWith(substring, System.StringComparison.Ordinal))
			return s.Substring(substring.Length, s.Length - substring.Length);

		return null;
	}

	/// <summary>
	/// Obtains child nodes.
	/// </summary>
	/// <param name="id">Node ID to inspect.</param>
	/// <param name="options">
	/// The retrieval options that can exclude nodes with unneeded type.
	/// </param>
	/// <returns>
	/// The enumerable that represents an enumeration of child nodes.
	/// </returns>
	/// <exception cref="ArgumentNullException">id is <c>null</c>.</exception>
	public virtual IEnumerable<string> GetChildNodeIDs(string id, FileSystemChildNodeRetrievalOptions options) => GetChildNodes(id, options, FileSystemNodeProperties.ID).Select(x => x.ID);

	/// <summary>
	/// Gets node ID comparison key with regard to file system nature.
	/// </summary>
	/// <param name="nodeID">
	/// The node ID which comparison key is to be obtained.
	/// </param>
	/// <param name="comparisonType">
	/// The ID comparison type that indicates the purpose of comparison.
	/// </param>
	/// <returns>
	/// The node ID to use for comparison.
	/// </returns>
	/// <exception cref="ArgumentNullException">nodeID is <c>null</c>.</exception>
	public virtual string GetNodeIDComparisonKey(string nodeID,
		IDComparisonType comparisonType = IDComparisonType.Default)
	{
		return nodeID;
	}

	/// <summary>
	/// Gets the set of existing nodes from a specified set of IDs.
	/// </summary>
	/// <param name="ids">The set of node IDs.</param>
	/// <returns>The set of existing node IDs.</returns>
	/// <exception cref="ArgumentNullException">ids is <c>null</c>.</exception>
	public virtual ISet<string> GetExistingNodeIDs(IEnumerable<string> ids)
	{
		return NodeTreeHelpers.FilterExistingNodes(this, ids, StringComparer.Ordinal);
	}

	/// <summary>
	/// <para>
	/// Gets absolute path from relative one.
	/// </para>
	/// <para>By default, combines two paths.</para>
	/// </summary>
	/// <param name="basePath">
	/// The absolute base path in file system.
	/// </param>
	/// <param name="path">
	/// The path to transform.
	/// </param>
	/// <returns></returns>
	public virtual string GetAbsolutePathFromRelativePath(string basePath, string path)
	{
		string combinedPath = CombinePaths(basePath, path);

		string separator = GetDirectorySeparator();
		string combinedAbsolutePath;
		try
		{
			combinedAbsolutePath = System.IO.Path.GetFullPath(StringResolver.GetString(-1741632753) + combinedPath);
			if (!combinedAbsolutePath.StartsWith(StringResolver.GetString(-1741632753)))
				return combinedPath;

			combinedAbsolutePath = separator + combinedAbsolutePath.Remove(0, 3).Replace(StringResolver.GetString(-1741632763), separator);
		}
		catch (System.ArgumentException)
		{
			combinedAbsolutePath = combinedPath.Replace(StringResolver.GetString(-1741632763), separator);
		}
		return combinedAbsolutePath;
	}

	/// <summary>
	/// <para>
	/// Gets relative path from absolute one.
	/// </para>
	/// <para>By default, calculates relative path using <see cref="Uri.MakeRelativeUri"/> method.</para>
	/// </summary>
	/// <param name="basePath">
	/// The absolute base path in file system.
	/// </param>
	/// <param name="path">
	/// The path to transform.
	/// </param>
	/// <returns></returns>
	public virtual string GetRelativePathFromAbsolutePath(string basePath, string path)
	{
		var separator = GetDirectorySeparator();

		var originalBasePath = GetDirectorySeparator().ToString();

		if (!basePath.EndsWith(separator))
			basePath += separator;

		System.Uri basePathUri = new System.Uri(CombinePaths(originalBasePath, ConvertToInternalPath(basePath.TrimStart(separator[0]), true)));
		System.Uri pathUri = new System.Uri(CombinePaths(originalBasePath, ConvertToInternalPath(path.TrimStart(separator[0]), true)));

		return System.Uri.UnescapeDataString(
			basePathUri.MakeRelativeUri(pathUri).ToString());
	}

	/// <summary>
	/// <para>
	/// Determines whether the specified path is absolute.
	/// </para>
	/// </summary>
	/// <param name="path">The path to check.</param>
	/// <returns>
	/// <c>true</c> if path is absolute; otherwise, <c>false</c>.
	/// </returns>
	public virtual bool IsPathRooted(string path)
	{
		return path.StartsWith(GetDirectorySeparator());
	}

	protected virtual string GetDirectorySeparator()
	{
		return StringResolver.GetString(-1741632515);
	}

	/// <summary>
	/// Obtains the directory separator character of the file system.
	/// </summary>
	/// <value>
	/// The directory separator character of the file system.
	/// </value>
	public virtual char DirectorySeparatorChar => GetDirectorySeparator()[0];

	/// <summary>
	/// Obtains the string comparison type used to compare paths.
	/// </summary>
	/// <value>
	/// The string comparison type used to compare paths.
	/// </value>
	public virtual System.StringComparison PathComparisonType => System.StringComparison.Ordinal;

	public bool IsRecycleBinSupported => false;

	/// <summary>
	/// <para>
	/// Normalizes the path by using separators that are acceptable by a system.
	/// </para>
	/// </summary>
	/// <param name="path">The path to normalize.</param>
	/// <returns>The normalized path.</returns>
	public virtual string NormalizePath(string path)
	{
		if (string.IsNullOrEmpty(path))
			return GetRootNode().Path;

		path = path.Replace(StringResolver.GetString(-1741632763), GetDirectorySeparator());

		return path;
	}

	/// <summary>
	/// <para>
	/// Validates the path against path naming constraints.
	/// </para>
	/// </summary>
	/// <param name="path">The path to validate.</param>
	/// <returns>
	/// <c>null</c> if path is valid or error message.
	/// </returns>
	public virtual string ValidatePath(string path)
	{
		if (string.IsNullOrEmpty(path))
			return null;

		var normalizedPath = path.Trim('"');

		normalizedPath = normalizedPath.Replace('/', '\\');

		bool isWindowsPath = true;
		if (normalizedPath.Length >= 2 && normalizedPath[1] == ':')
		{
			// C: or similar is Windows path.
			isWindowsPath = false;
		}
		else
		{
			foreach (var slashPrefix in m_PathSlashPrefixes)
			{
				if (normalizedPath.StartsWith(slashPrefix, System.StringComparison.OrdinalIgnoreCase))
				{
					isWindowsPath = false;
					break;
				}
			}
		}

		// Windows path?
		if (!isWindowsPath)
			return StringResolver.GetString(-1741632523);

		return null;
	}

	public virtual string GetNewContainerName(string parentNodeID, uint copyIndex)
	{
		if (RootNodeID.Equals(parentNodeID, System.StringComparison.Ordinal))
			return null;

		if (copyIndex <= 1)
			return StringResolver.GetString(-1741632563);

		return string.Format(StringResolver.GetString(-1741632580), copyIndex);
	}

	/// <summary>
	/// Gets the node identifier of a duplicated node.
	/// </summary>
	/// <param name="nodeID">
	/// Node ID to proceed.
	/// </param>
	/// <param name="copyIndex">
	/// The copy index between 1 and an implementation-defined maximum.
	/// The original file has an index of 0.
	/// </param>
	/// <returns>Node ID of a duplicated node.</returns>
	public virtual string GetDuplicatedNodeID(string nodeID, uint copyIndex)
	{
		if (string.IsNullOrEmpty(nodeID))
			throw new ArgumentNullException(StringResolver.GetString(-1741632603));

		var parentNodeID = GetParentNodeID(nodeID);
		var node = GetNodeByID(nodeID, FileSystemNodeProperties.Name | FileSystemNodeProperties.Type);

		// Construct the new relative path.
		string relativePath = null;

		if (RootNodeID.Equals(parentNodeID, System.StringComparison.Ordinal))
		{
			if (copyIndex <= 1)
				relativePath = node.Name + StringResolver.GetString(-1741632614);
			else
				relativePath = string.Format(StringResolver.GetString(-1741632626),
					node.Name, copyIndex);
		}
		else
		{
			// Determine the name insertion point. It matches a point before the last dot
			// if present for files (to accommodate file extensions).
			int i = node.Name.Length;

			// File specific naming.
			if (node.NodeType == FileSystemNodeType.File)
			{
				i = node.Name.LastIndexOf('.');
				if (i <= 0)
					i = node.Name.Length;
			}

			// Construct the suffix.
			string s;
			if (copyIndex <= 1)
				s = StringResolver.GetString(-1741632921);
			else
				s = string.Format(StringResolver.GetString(-1741632901), copyIndex);

			// Insert the suffix.
			relativePath = node.Name.Insert(i, s);
		}

		string parentPath = GetNodeByID(parentNodeID, FileSystemNodeProperties.Path).Path;
		string absolutePath = GetAbsolutePathFromRelativePath(parentPath, relativePath);

		return GetNodeIDFromPath(absolutePath, node.NodeType);
	}

	/// <summary>
	/// Combines two paths.
	/// </summary>
	/// <param name="basePath">The base path to combine.</param>
	/// <param name="path">The other path to combine.</param>
	/// <returns>
	/// Two combined paths.
	/// </returns>
	protected string CombinePaths(string basePath, string path)
	{
		var separator = GetDirectorySeparator();

		if (!basePath.EndsWith(separator))
			basePath += separator;

		if (path.StartsWith(separator))
			path = path.Remove(0, 1);
		string combinedPath = basePath + path;

		return combinedPath;
	}

	protected string ConvertToInternalPath(string url, bool forceDirectorySeparator)
	{
		string converted = url.Replace(StringResolver.GetString(-1741632763), GetDirectorySeparator());
		return UriEscaper.Escape(converted, forceDirectorySeparator);
	}

	/// <summary>
	/// Gets unescaped (decoded) path from URL.
	/// </summary>
	/// <param name="path">The path value to convert.</param>
	/// <param name="forceDirectorySeparator"><c>true</c> if directory separator must be added to the end.</param>
	/// <returns>The extracted name.</returns>
	protected string UnescapeAndNormalize(string path, bool forceDirectorySeparator)
	{
		if (string.IsNullOrEmpty(path))
			return path;

		return ConvertToInternalPath(Uri.UnescapeDataString(path), forceDirectorySeparator);
	}

	/// <summary>
	/// Determines whether node can be opened.
	/// </summary>
	/// <param name="nodeID">Node ID to check.</param>
	/// <returns>
	/// True if node can be opened.
	/// </returns>
	public virtual bool CanOpen(string nodeID) => true;

	/// <summary>
	/// Determines whether node can be renamed.
	/// </summary>
	/// <param name="nodeID">Node ID to check.</param>
	/// <returns>
	/// True if node can be renamed.
	/// </returns>
	public virtual bool CanRename(string nodeID) => true;

	/// <summary>
	/// Determines whether node can be added with a new child directory.
	/// </summary>
	/// <param name="nodeID">Node ID to check.</param>
	/// <returns>
	/// True if node can be added with a new child directory.
	/// </returns>
	public virtual bool CanCreateChildDirectory(string nodeID) => true;

	/// <summary>
	/// <para>
	/// Determines whether the node can have children removed.
	/// </para>
	/// </summary>
	/// <param name="nodeID">Node ID to check.</param>
	/// <returns>
	/// True if node can have children removed.
	/// </returns>
	public virtual bool CanDeleteChildren(string nodeID) => true;

	/// <summary>
	/// Determines whether node serves as a valid source of data.
	/// </summary>
	/// <param name="nodeID">The node ID to check.</param>
	/// <returns>
	/// <c>true</c> if node serves as a valid source of data; otherwise, <c>false</c>.
	/// </returns>
	public virtual bool CanReadFrom(string nodeID) => true;

	/// <summary>
	/// Gets the term referring to a node.
	/// </summary>
	/// <param name="nodeID">The node ID.</param>
	/// <param name="flags">The term composition flags to use.</param>
	/// <returns>
	/// A string containing the term.
	/// </returns>
	public virtual string GetFileSystemNodeTerm(string nodeID, TermCompositionFlags flags = 0)
	{
		var parentNodeID = GetParentNodeID(nodeID);

		if (GetNodeByID(nodeID, FileSystemNodeProperties.Type).NodeType == FileSystemNodeType.File)
			return GetChildFileTerm(parentNodeID, flags);
		else
			return GetChildContainerTerm(parentNodeID, flags);
	}

	protected static IEnumerable<AsyncYield<TItem>> CreatePagedSequence<TItem, TContinuationToken>(Func<TContinuationToken, Task<PageResult<AsyncYield<TItem>, TContinuationToken>>> callbackFn, int? limit)
		where TItem : class
		where TContinuationToken : class
	{
		int yielded = 0;

		TContinuationToken continuationToken = null;

		IEnumerator<AsyncYield<TItem>> e = null;

		for (; ; )
		{
			if (limit.HasValue && yielded >= limit.Value)
				yield break;

			if (e == null || !e.MoveNext())
			{
				if (e != null && continuationToken == null)
					yield break; // no more data is available

				var task = callbackFn(continuationToken);
				yield return AsyncYield.ConfiguredAwait(task, false);

				e = task.Result.GetItems().GetEnumerator();
				continuationToken = task.Result.GetContinuationToken();
			}
			else
			{
				yielded++;
				yield return e.Current;
			}
		}
	}

	protected sealed class PageResult<TItem, TContinuationToken>
	{
		private TContinuationToken m_ContinuationToken;
		private IEnumerable<TItem> m_Items;

		/// <summary>
		/// Gets an identifier that is used to continue enumeration in further operations.
		/// </summary>
		public TContinuationToken GetContinuationToken() => m_ContinuationToken;

		/// <summary>
		/// Sets an identifier that is used to continue enumeration in further operations.
		/// </summary>
		public void SetContinuationToken(TContinuationToken value) => m_ContinuationToken = value;

		public IEnumerable<TItem> GetItems() => m_Items;

		public void SetItems(IEnumerable<TItem> value) => m_Items = value;
	}
}

/*
 * Base file system provider over a service whose node IDs are path-like; derived classes supply
 * node lookup, enumeration and reading, and this class adds path handling, copy naming, default
 * permissions and paging on top. Paths move between Windows-style form and the separator from
 * RootPath, and relative segments are resolved by running System.IO.Path.GetFullPath on a
 * volume-prefixed path. GetDuplicatedNodeID and GetFileSystemNodeTerm combine the derived
 * GetParentNodeID, GetNodeByID and GetNodeIDFromPath. CreatePagedYield turns continuation-token
 * pages into an AsyncYield stream for derived enumerators.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using Gapotchenko.FX.Collections.Async;

abstract partial class AbstractFileSystemProvider : IFileSystemProvider, IFileSystemContextInfoProvider
{
	/* Provider Members */

	public abstract IProject Project { get; }

	public abstract string ServiceName { get; }

	public abstract string GetParentNodeID( string nodeID );

	public abstract IFileSystemNode GetNodeByID( string nodeID, FileSystemNodeProperties properties );

	public abstract IEnumerable<IFileSystemNode> GetChildNodes( string nodeID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties );

	public abstract bool DoesNodeExist( string nodeID );

	public abstract string GetNodeIDFromPath( string path, FileSystemNodeType nodeType );

	public abstract Task<Stream> OpenFileForReadingAsync( FileReadingParameters parameters, CancellationToken cancellationToken = default );

	public abstract Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync( string nodeID, CancellationToken cancellationToken = default );

	public abstract FileSystemNodeType GetAllowedChildNodeTypes( string nodeID );

	public abstract bool CanDeleteNonEmpty( string nodeID );

	public abstract string GetChildFileTerm(
		string nodeID,
		TermCompositionFlags termCompositionFlags = TermCompositionFlags.None
	);

	public abstract string GetChildContainerTerm(
		string nodeID,
		TermCompositionFlags termCompositionFlags = TermCompositionFlags.None
	);

	public abstract string ValidateFileSystemNodeName( FileSystemNodeNameValidationParameters parameters );

	/* Computed Properties */

	public virtual string RootNodeID { get { return GetRootNode().ID; } }
	public string GetRootNodeID() { return RootNodeID; }

	protected abstract IFileSystemNode RootNode { get; }
	protected IFileSystemNode GetRootNode() { return RootNode; }

	// The service's base address (blob or file endpoint) that node IDs begin with.
	protected abstract Uri BasePath { get; }
	protected virtual string PathSeparator { get { return RootPath(); } }
	/// <summary>
	/// Root detection is an exact, case-sensitive match against RootNodeID.
	/// </summary>
	protected virtual bool IsRootNodeID( string id )
	{
		return String.Equals( id, RootNodeID, StringComparison.Ordinal );
	}

	/// <summary>
	/// Returns what follows an ordinal prefix, or null when the prefix is absent; "abc/def" with
	/// "abc/" gives "def".
	/// </summary>
	protected static string RemovePrefix( string str, string startString )
	{
		if ( str.StartsWith( startString, StringComparison.Ordinal ) )
			return str.Substring( startString.Length, str.Length - startString.Length );
		else
			return null;
	}

	/* Tree Content */

	public virtual IEnumerable<string> GetChildNodeIDs( string nodeID, FileSystemChildNodeRetrievalOptions options )
	{
		// Only the ID property is requested, since only IDs are projected from the nodes.
		return GetChildNodes(
			nodeID,
			options,
			FileSystemNodeProperties.ID
		).Select(
			n => n.ID
		);
	}

	/* Identifiers */

	public virtual string GetNodeIDComparisonKey(
		string id,
		IDComparisonType comparisonType = IDComparisonType.Default
	)
	{
		// IDs compare as-is whatever comparisonType is given.
		return id;
	}

	public virtual ISet<string> GetExistingNodeIDs( IEnumerable<string> ids )
	{
		// The ordinal comparer keeps existence checks case-sensitive, matching IsRootNodeID.
		return FileSystemNodeExtensions.GetExistingNodes( this, ids, StringComparer.Ordinal );
	}

	/* Paths */

	public virtual string GetAbsolutePathFromRelativePath( string rootPath, string path )
	{
		// GetFullPath on the volume-prefixed path resolves "." and ".." segments.
		string combinedPath = CombinePaths( rootPath, path );

		string rootPrefix = RootPath();
		string absolutePath;

		try {
			absolutePath = System.IO.Path.GetFullPath( ApplicationVolumeNameWindows + combinedPath );

			// If resolution climbed out of the volume prefix, the combined path is returned
			// without resolution.
			if ( !absolutePath.StartsWith( ApplicationVolumeNameWindows ) )
				return combinedPath;

			// The first three characters of the resolved path are replaced with rootPrefix, and
			// Windows separators are turned back into the provider's separator.
			absolutePath = rootPrefix + absolutePath.Remove( 0, 3 ).Replace( ApplicationDirectorySeparatorCharWindows, rootPrefix );
		} catch ( ArgumentException ) {
			/* Bad paths can generate an exception - ignore them */
			absolutePath = combinedPath.Replace( ApplicationDirectorySeparatorCharWindows, rootPrefix );
		}

		return absolutePath;
	}

	/// <summary>
	/// Both paths are stripped of leading separators, encoded by ToNodePath and placed under a
	/// file: base, so Uri.MakeRelativeUri can compute the relative form, which is then unescaped.
	/// </summary>
	public virtual string GetRelativePathFromAbsolutePath( string rootPath, string path )
	{
		string rootPrefix = RootPath();
		string rootPrefixSlashed = "file://" + RootPath(); // a file: address: Mono reads a bare "/..." as a file path and escapes its % again
		// Without a trailing separator MakeRelativeUri would treat the last segment of rootPath as
		// a file and leave it in the result.
		if ( !rootPath.EndsWith( rootPrefix ) )
			rootPath += rootPrefix;

		Uri prefixedRootPath = new Uri( CombinePaths( rootPrefixSlashed, ToNodePath( rootPath.TrimStart( rootPrefix[ 0 ] ), true ) ) );
		Uri prefixedPath = new Uri( CombinePaths( rootPrefixSlashed, ToNodePath( path.TrimStart( rootPrefix[ 0 ] ), true ) ) );

		// Create the relative Uri as an unescaped string

		return Uri.UnescapeDataString( prefixedRootPath.MakeRelativeUri( prefixedPath ).ToString() );
	}

	public virtual bool IsPathRooted( string path )
	{
		return path.StartsWith( RootPath() );
	}

	/// <summary>
	/// The single source of the separator string used by CombinePaths, IsPathRooted,
	/// DirectorySeparatorChar and the path conversions.
	/// </summary>
	protected virtual string RootPath()
	{
		return StringLookup.GetString( 988785764 );
	}

	public virtual char DirectorySeparatorChar { get { return RootPath()[ 0 ]; } }
	public virtual StringComparison PathComparisonType { get { return StringComparison.Ordinal; } }

	public bool IsRecycleBinSupported { get { return false; } }

	/// <summary>
	/// Null or empty maps to the root node's path; otherwise only separators are converted and no
	/// segments are resolved.
	/// </summary>
	public virtual string NormalizePath( string path )
	{
		if ( String.IsNullOrEmpty( path ) )
			return GetRootNode().Path;

		path = path.Replace( ApplicationDirectorySeparatorCharWindows, RootPath() );

		return path;
	}

	/// <summary>
	/// Returns null when the path is acceptable or empty, and an error message otherwise.
	/// </summary>
	public virtual string ValidatePath( string path )
	{
		if ( String.IsNullOrEmpty( path ) )
			return null;

		// Clean up path
		string cleanPath = path.Trim( '"' );

		// Forward slashes become backslashes so the backslash prefixes in
		// _unsupportedFirstCharacters match both styles.
		cleanPath = cleanPath.Replace( '/', '\\' );

		bool knownCharactersFound = true;

		// A colon as second character, as in a drive-letter path, is rejected.
		if ( cleanPath.Length >= 2 && cleanPath[ 1 ] == ':' )
			knownCharactersFound = false;
		else {
			foreach ( string unsupportedPrefix in _unsupportedFirstCharacters ) {
				if ( cleanPath.StartsWith( unsupportedPrefix, StringComparison.OrdinalIgnoreCase ) ) {
					knownCharactersFound = false;
					break;
				}
			}
		}

		if ( !knownCharactersFound )
			return "Invalid directory path (only Users shared drives and Personal directories are supported).";

		return null;
	}

	/// <summary>
	/// No name is offered directly under the root; elsewhere num 0 or 1 gives "New Folder" and 3
	/// gives "New Folder (3)".
	/// </summary>
	public virtual string GetNewContainerName( string parentNodeID, uint num )
	{
		if ( RootNodeID.Equals( parentNodeID, StringComparison.Ordinal ) )
			return null;
		if ( num <= 1 )
			return "New Folder";
		else
			return "New Folder (" + num + ")";
	}

	/// <summary>
	/// Under the root the suffix is appended, so "report.txt" with num 2 becomes "report.txt - Copy
	/// (2)". Elsewhere a file gets the suffix before its last dot, so "report.txt" with num 1
	/// becomes "report - Copy.txt"; ".bashrc" has its dot at index 0 and becomes ".bashrc - Copy".
	/// The new name is resolved against the parent's path and turned into an ID of the same node
	/// type.
	/// </summary>
	public virtual string GetDuplicatedNodeID( string nodeID, uint num )
	{
		if ( String.IsNullOrEmpty( nodeID ) )
			throw new ArgumentNullException( nameof( nodeID ) );

		string parentID = GetParentNodeID( nodeID );

		IFileSystemNode node = GetNodeByID( nodeID, FileSystemNodeProperties.Name | FileSystemNodeProperties.Type );

		string newName = null;

		if ( RootNodeID.Equals( parentID, StringComparison.Ordinal ) ) {
			if ( num <= 1 )
				newName = node.Name + " - Copy";
			else
				newName = node.Name + " - Copy (" + num + ")";
		} else {
			int insertionPoint = node.Name.Length;

			if ( node.NodeType == FileSystemNodeType.File ) {
				insertionPoint = node.Name.LastIndexOf( '.' );
				if ( insertionPoint <= 0 )
					insertionPoint = node.Name.Length;
			}

			string copyString = num <= 1 ? " - Copy" : " - Copy (" + num + ")";
			newName = node.Name.Insert( insertionPoint, copyString );
		}

		string parentPath = GetNodeByID( parentID, FileSystemNodeProperties.Path ).Path;
		string path = GetAbsolutePathFromRelativePath( parentPath, newName );
		return GetNodeIDFromPath( path, node.NodeType );
	}

	/// <summary>
	/// Joins with exactly one separator between the parts: one is added to path1 if missing, and
	/// one leading character is removed from path2 if it starts with the separator.
	/// </summary>
	protected string CombinePaths( string path1, string path2 )
	{
		string pathSeparator = RootPath();

		if ( !path1.EndsWith( pathSeparator ) )
			path1 = path1 + pathSeparator;

		if ( path2.StartsWith( pathSeparator ) )
			return path1 + path2.Remove( 0, 1 );
		else
			return path1 + path2;
	}

	protected string ToNodePath( string str, bool skipDriveLetter )
	{
		return UrlEncoder.Encode( str.Replace( ApplicationDirectorySeparatorCharWindows, RootPath() ), skipDriveLetter );
	}

	/// <summary>
	/// Unescaping first keeps already-escaped input from being encoded twice; null or empty is
	/// returned unchanged.
	/// </summary>
	protected string ToNodePathFromUri( string str, bool skipDriveLetter )
	{
		if ( String.IsNullOrEmpty( str ) )
			return str;

		return ToNodePath( Uri.UnescapeDataString( str ), skipDriveLetter );
	}

	/* Access Control */

	public virtual bool CanOpen( string id )
	{
		// All access checks default to allowing the action; derived providers can override them.
		return true;
	}

	public virtual bool CanRename( string id )
	{
		return true;
	}

	public virtual bool CanCreateChildDirectory( string id )
	{
		return true;
	}

	public virtual bool CanDeleteChildren( string id )
	{
		return true;
	}

	public virtual bool CanReadFrom( string id )
	{
		return true;
	}

	/* Miscellaneous */

	public virtual string GetFileSystemNodeTerm(
		string nodeID,
		TermCompositionFlags termCompositionFlags = TermCompositionFlags.None
	)
	{
		// A node's term comes from its parent, as the child file or child container term according
		// to the node's own type.
		string parentID = GetParentNodeID( nodeID );
		if ( GetNodeByID( nodeID, FileSystemNodeProperties.Type ).NodeType == FileSystemNodeType.File )
			return GetChildFileTerm( parentID, termCompositionFlags );
		else
			return GetChildContainerTerm( parentID, termCompositionFlags );
	}

	/* Private stuff */

	private static string ApplicationVolumeNameWindows { get { return StringLookup.GetString( 988790558 ); } }

	private static string ApplicationDirectorySeparatorCharWindows { get { return StringLookup.GetString( 988785896 ); } }

	/// <summary>
	/// Prefixes ValidatePath rejects, compared case-insensitively, among them UNC and rooted
	/// backslash paths and "..".
	/// </summary>
	private readonly string[] _unsupportedFirstCharacters = {
		@"\\",
		@"\",
		@"..",
		StringLookup.GetString( 988789968 ),
		StringLookup.GetString( 988789954 ),
		StringLookup.GetString( 988790003 ),
		StringLookup.GetString( 988789989 ),
		StringLookup.GetString( 988790551 )
	};

	/// <summary>
	/// Walks pages lazily: the first page is always requested with a null token, and each page's
	/// task is yielded as an await point before its Result is read. It stops once maxItemCount
	/// items have been yielded (null means no limit), or when a page is used up and its next token
	/// is null. An empty page with a non-null token just triggers another fetch. With maxItemCount
	/// 3 and pages of 2, it yields two items, fetches a second page, yields one more and stops
	/// without asking for a third page.
	/// </summary>
	protected static IEnumerable<AsyncYield<TItem>> CreatePagedYield<TItem, TContinuationToken>( Func<TContinuationToken, Task<ContinuationPage<AsyncYield<TItem>, TContinuationToken>>> getItemsAsync, int? maxItemCount )
	where TItem : class
	where TContinuationToken : class
	{
		TContinuationToken continuationToken = null;
		IEnumerator<AsyncYield<TItem>> enumerator = null;
		int nextItemIndex = 0;

		while ( true ) {
			if ( maxItemCount != null && nextItemIndex >= maxItemCount )
				yield break;

			if ( enumerator == null || !enumerator.MoveNext() ) {
				if ( enumerator != null && (object)continuationToken == null )
					yield break;

				var pageTask = getItemsAsync( continuationToken );

				yield return AsyncYield.ConfiguredAwait( (Task)pageTask, false );

				enumerator = pageTask.Result.GetItems().GetEnumerator();
				continuationToken = pageTask.Result.GetNextToken();
				continue;
			}

			nextItemIndex++;
			yield return enumerator.Current;
		}
	}

	/// <summary>
	/// Holds one page of items and the token for the next page; a null token marks the last page
	/// for CreatePagedYield.
	/// </summary>
	protected sealed class ContinuationPage<TItem, TContinuationToken>
	{
		private TContinuationToken _nextToken;
		private IEnumerable<TItem> _items;

		public TContinuationToken GetNextToken()
		{
			return _nextToken;
		}

		public void SetNextToken( TContinuationToken nextToken )
		{
			_nextToken = nextToken;
		}

		public IEnumerable<TItem> GetItems()
		{
			return _items;
		}

		public void SetItems( IEnumerable<TItem> items )
		{
			_items = items;
		}
	}
}

/*
 * Provides the shared path and naming logic for file system providers, built on abstract members
 * that derived classes implement (node lookup, parent IDs, existence, path-to-ID mapping). Helpers
 * join, resolve, relativize, normalize and validate paths separated by PathSeparator, so
 * overriding that one property changes all of them together. Duplicate names are derived by
 * reading the node, building a new name and resolving it against the parent's path back into an
 * ID. EnumeratePagesAsync turns a page-fetching callback into one lazy item sequence.
 */
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

using Gapotchenko.FX.Collections.Async;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

abstract partial class FileSystemProviderBase : IFileSystemProvider, IFileSystemContextInfoProvider
{
    public abstract IProject Project { get; }

    public abstract string ServiceName { get; }

    public abstract string GetParentNodeID(string nodeID);

    public abstract IFileSystemNode GetNodeByID(string nodeID, FileSystemNodeProperties properties);

    public abstract IEnumerable<IFileSystemNode> GetChildNodes(string nodeID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties);

    public abstract bool DoesNodeExist(string nodeID);

    public abstract string GetNodeIDFromPath(string path, FileSystemNodeType nodeType);

    public abstract Task<Stream> OpenFileForReadingAsync(FileReadingParameters parameters, CancellationToken cancellationToken = default);

    public abstract Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync(string nodeID, CancellationToken cancellationToken = default);

    public abstract FileSystemNodeType GetAllowedChildNodeTypes(string nodeID);

    public abstract bool CanDeleteNonEmpty(string nodeID);

    public abstract string GetChildFileTerm(string nodeID, TermCompositionFlags flags = TermCompositionFlags.None);

    public abstract string GetChildContainerTerm(string nodeID, TermCompositionFlags flags = TermCompositionFlags.None);

    public abstract string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters);

    /// <summary>
    /// ValidatePath rejects any path that starts with one of these prefixes, compared
    /// case-insensitively.
    /// </summary>
    private readonly string[] specialPaths = new string[]
    {
        ResourceStrings.GetString(-1251516370),
        ResourceStrings.GetString(-1251516360),
        ResourceStrings.GetString(-1251516405),
        ResourceStrings.GetString(-1251516412),
        ResourceStrings.GetString(-1251516394),
        ResourceStrings.GetString(-1251516319),
        ResourceStrings.GetString(-1251516301),
        ResourceStrings.GetString(-1251516339)
    };

    public virtual string RootNodeID => RootNode.ID;

    /// <summary>
    /// Ordinal comparison, so IDs differing only in case are different nodes.
    /// </summary>
    protected virtual bool IsRootNodeID(string nodeID) => String.Equals(nodeID, RootNodeID, StringComparison.Ordinal);

    /// <summary>
    /// Returns what follows the prefix, or null when value lacks it; e.g. ("/a/b", "/a") gives
    /// "/b".
    /// </summary>
    protected static string TrimPrefix(string value, string prefix)
    {
        if (value.StartsWith(prefix, StringComparison.Ordinal))
            return value.Substring(prefix.Length, value.Length - prefix.Length);
        else
            return null;
    }

    /// <summary>
    /// Requests only the ID property, since nothing else is read.
    /// </summary>
    public virtual IEnumerable<string> GetChildNodeIDs(string nodeID, FileSystemChildNodeRetrievalOptions options) =>
        GetChildNodes(nodeID, options, FileSystemNodeProperties.ID).
        Select(x => x.ID);

    public virtual string GetNodeIDComparisonKey(string nodeID, IDComparisonType comparisonType = IDComparisonType.Default) => nodeID;

    public virtual ISet<string> GetExistingNodeIDs(IEnumerable<string> nodeIDs)
    {
        return FileTreeHelper.GetExistingNodeIDs(this, nodeIDs, StringComparer.Ordinal);
    }

    /// <summary>
    /// Resolves "." and ".." by joining the paths and passing the result to Path.GetFullPath under
    /// a "c:" drive prefix. Example: reference "/a/b" and relative "../c" give "/a/b/../c", then
    /// "c:\a\c", then "/a/c".
    /// </summary>
    public virtual string GetAbsolutePathFromRelativePath(String reference, String relativePath)
    {
        reference = CombinePaths(reference, relativePath);

        string root = PathSeparator;

        string cleanedReference;

        try
        {
            cleanedReference = System.IO.Path.GetFullPath("c:" + reference);

            // If the resolved result no longer starts with the drive prefix, the joined path is
            // returned unresolved.
            if (!cleanedReference.StartsWith("c:"))
            {
                return reference;
            }

            // Removes the three characters "c:\" and turns backslashes back into the separator,
            // restoring the leading root.
            cleanedReference = root + cleanedReference.Remove(0, 3).Replace(@"\", root);
        }
        catch (ArgumentException)
        {
            // Input that GetFullPath rejects is returned joined but unresolved, with only its
            // backslashes converted.
            cleanedReference = reference.Replace(@"\", root);
        }

        return cleanedReference;
    }

    /// <summary>
    /// The difference is computed with Uri.MakeRelativeUri. A trailing separator is appended to the
    /// reference so it counts as a directory, e.g. "/a/b" against "/a/b/c/d.txt" yields "c/d.txt".
    /// </summary>
    public virtual string GetRelativePathFromAbsolutePath(string reference, string path)
    {
        string rootNodeID = PathSeparator;
        string rootNodeIDString = PathSeparator.ToString();

        if (!reference.EndsWith(rootNodeID))
        {
            reference += rootNodeID;
        }

        // Leading separators are trimmed and the rest encoded by ToNativePath before a single root
        // is prepended, so both URIs are built the same way.
        Uri uriReference = new Uri(CombinePaths(rootNodeIDString, this.ToNativePath(reference.TrimStart(rootNodeID[0]), true)));
        Uri uriPath = new Uri(CombinePaths(rootNodeIDString, this.ToNativePath(path.TrimStart(rootNodeID[0]), true)));
        // Unescaping turns the percent-encoded URI result back into a plain path.
        return Uri.UnescapeDataString(uriReference.MakeRelativeUri(uriPath).ToString());
    }

    public virtual bool IsPathRooted(string path) => path.StartsWith(PathSeparator);

    protected virtual string PathSeparator => @"/";

    public virtual char DirectorySeparatorChar => PathSeparator[0];

    public virtual StringComparison PathComparisonType => StringComparison.Ordinal;

    public bool IsRecycleBinSupported => false;

    /// <summary>
    /// Null or empty input falls back to the project's path; otherwise only backslashes are
    /// converted.
    /// </summary>
    public virtual string NormalizePath(string path)
    {
        if (String.IsNullOrEmpty(path))
            return Project.Path;

        path = path.Replace(@"\", PathSeparator);

        return path;
    }

    /// <summary>
    /// Returns an error message when the path is unacceptable, or null when it is acceptable or
    /// null or empty. Surrounding quotes are stripped and slashes turned into backslashes before
    /// the checks.
    /// </summary>
    public virtual string ValidatePath(string path)
    {
        if (String.IsNullOrEmpty(path))
            return null;

        string p = path.Trim('"');
        p = p.Replace('/','\\');

        // Stays true, meaning the path is accepted, unless the path has a drive-letter colon as
        // its second character (e.g. "d:\x") or starts with a listed prefix.
        bool isSpecialPath = true;

        if ((p.Length >= 2) && (p[1] == ':'))
        {
            isSpecialPath = false;
        }
        else
        {
            foreach (string s in specialPaths)
            {
                if (p.StartsWith(s, StringComparison.OrdinalIgnoreCase))
                {
                    isSpecialPath = false;
                    break;
                }
            }
        }

        if (!isSpecialPath)
            return "The path cannot refer to disk because it might be a reference to a directory path.";

        return null;
    }

    /// <summary>
    /// Returns null under the root. Index 0 or 1 gives "New folder", and index 3 gives "New folder
    /// (3)".
    /// </summary>
    public virtual string GetNewContainerName(string parentItemID, uint index)
    {
        if (this.RootNodeID.Equals(parentItemID, StringComparison.Ordinal))
            return null;

        if (index <= 1)
        	return "New folder";

		return String.Format("New folder ({0})", index);
    }

    /// <summary>
    /// Builds a copy name next to the original and maps it back to an ID. Directly under the root
    /// the suffix follows the whole name ("a.txt" becomes "a.txt - Copy"). Deeper down, files get
    /// it before the last dot ("r.txt" with index 2 becomes "r - Copy (2).txt"), while directories
    /// and dotless or leading-dot names get it at the end.
    /// </summary>
    public virtual string GetDuplicatedNodeID(string nodeID, uint index)
    {
        if (String.IsNullOrEmpty(nodeID))
            throw new ArgumentNullException("nodeID");

        string parentNodeID = GetParentNodeID(nodeID);
        IFileSystemNode node = GetNodeByID(nodeID, FileSystemNodeProperties.Name | FileSystemNodeProperties.NodeType);

        string duplicatedItemName = null;

        if (RootNodeID.Equals(parentNodeID, StringComparison.Ordinal))
        {
            if (index <= 1)
				duplicatedItemName = node.Name + " - Copy";
			else
				duplicatedItemName = String.Format("{0} - Copy ({1})", node.Name, index);
        }
        else
        {
            int extensionIndex = node.Name.Length;
            if (node.NodeType == FileSystemNodeType.File)
            {
                extensionIndex = node.Name.LastIndexOf('.');
                if (extensionIndex <= 0)
                    extensionIndex = node.Name.Length;
            }

            string duplicationSuffix = index <= 1 ? " - Copy" : String.Format(" - Copy ({0})", index);

            duplicatedItemName = node.Name.Insert(extensionIndex, duplicationSuffix);
        }

        // Resolving against the parent's path places the copy beside the original.
        string basePath = GetNodeByID(parentNodeID, FileSystemNodeProperties.Path).Path;
        string duplicatedItemPath = GetAbsolutePathFromRelativePath(basePath, duplicatedItemName);

        return GetNodeIDFromPath(duplicatedItemPath, node.NodeType);
    }

    /// <summary>
    /// Joins with one separator at the seam: "/a" + "/b" and "/a/" + "b" both give "/a/b".
    /// </summary>
    protected string CombinePaths(String reference, String relativePath)
    {
        String root = PathSeparator;

        if (!reference.EndsWith(root))
        {
            reference += root;
        }

        if (relativePath.StartsWith(root))
        {
            relativePath = relativePath.Remove(0, 1);
        }

        return reference + relativePath;
    }

    /// <summary>
    /// Backslashes are converted before encoding. ToNativeUriPath first unescapes its input, and it
    /// returns null or empty input unchanged.
    /// </summary>
    protected string ToNativePath(string value, bool collapseSlashCharacters) => UrlEncoder.Encode(value.Replace(@"\", PathSeparator), collapseSlashCharacters);
    protected string ToNativeUriPath(string value, bool collapseSlashCharacters)
    {
        if (String.IsNullOrEmpty(value))
            return value;
        else
            return ToNativePath(Uri.UnescapeDataString(value), collapseSlashCharacters);
    }

    /// <summary>
    /// These permissive defaults allow every action; derived providers override them to restrict.
    /// </summary>
    public virtual bool CanOpen(string nodeID) => true;
    public virtual bool CanRename(string nodeID) => true;
    public virtual bool CanCreateChildDirectory(string nodeID) => true;
    public virtual bool CanDeleteChildren(string nodeID) => true;
    public virtual bool CanReadFrom(string nodeID) => true;

    /// <summary>
    /// The term comes from the parent: files take the parent's child-file term, and all other node
    /// types take its child-container term.
    /// </summary>
    public virtual String GetFileSystemNodeTerm(string nodeID, TermCompositionFlags flags = TermCompositionFlags.None)
    {
        string parentItemID = GetParentNodeID(nodeID);
        if (GetNodeByID(nodeID, FileSystemNodeProperties.NodeType).NodeType == FileSystemNodeType.File)
            return GetChildFileTerm(parentItemID, flags);
        else
            return GetChildContainerTerm(parentItemID, flags);
    }

    /// <summary>
    /// Lazily flattens pages into one sequence. Before reading each page it yields the fetch task
    /// as a configured await (continueOnCapturedContext false), and the page's Result is read only
    /// after resuming. maxItems counts only items yielded, not fetches.
    /// </summary>
    protected static IEnumerable<AsyncYield<TItem>> EnumeratePagesAsync<TItem, TContinuationToken>(
        Func<TContinuationToken, Task<PageResult<AsyncYield<TItem>, TContinuationToken>>> fetchPage,
        int? maxItems)
        where TItem : class
        where TContinuationToken : class
    {
        TContinuationToken continuationToken = null;
        IEnumerator<AsyncYield<TItem>> items = null;
        int count = 0;

        for (;;)
        {
            if (maxItems.HasValue && count >= maxItems.Value)
                yield break;

            // The first pass has no enumerator, so page one is fetched with a null token.
            if (items == null || !items.MoveNext())
            {
                // Example: page one returns two items and token T, so after both items T fetches
                // page two. If page two returns a null token, enumeration ends after its items. An
                // empty page with a non-null token just fetches again.
                if (items != null && continuationToken == null)
                    yield break;

                Task<PageResult<AsyncYield<TItem>, TContinuationToken>> pageTask = fetchPage(continuationToken);
                yield return AsyncYield.ConfiguredAwait(pageTask, false);

                items = pageTask.Result.GetItems().GetEnumerator();
                continuationToken = pageTask.Result.GetContinuationToken();
            }
            else
            {
                count++;
                yield return items.Current;
            }
        }
    }

    /// <summary>
    /// Holds one page: its items and the token for the next fetch, where a null token marks the
    /// last page.
    /// </summary>
    protected sealed class PageResult<TItem, TContinuationToken>
    {
        private TContinuationToken continuationToken;
        private IEnumerable<TItem> items;

        public TContinuationToken GetContinuationToken() => continuationToken;

        public void SetContinuationToken(TContinuationToken value)
        {
            continuationToken = value;
        }

        public IEnumerable<TItem> GetItems() => items;

        public void SetItems(IEnumerable<TItem> value)
        {
            items = value;
        }
    }
}

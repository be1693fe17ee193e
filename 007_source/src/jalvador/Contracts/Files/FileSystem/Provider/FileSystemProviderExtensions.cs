using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Gapotchenko.FX.Collections.Async;
using Gapotchenko.FX.Linq.Async;
using Gapotchenko.FX.Threading.Async;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
	using Contexts;
	using FileSystem.Contexts;

	/// <summary>
	/// Provides extension methods to file system provider.
	/// </summary>
	public static class FileSystemProviderExtensions
	{
		/// <summary>
		/// Compares node IDs by reference where node ID value is provided by specified file system provider.
		/// </summary>
		/// <param name="provider">File system provider.</param>
		/// <param name="firstNodeID">First node ID to compare with.</param>
		/// <param name="secondNodeID">Second node ID to compare with.</param>
		/// <param name="comparisonType">The ID normalization mode.</param>
		/// <returns><see langword="true"/> if the node IDs are equal, otherwise <see langword="false"/>.</returns>
		public static bool CompareNodesByID(this IFileSystemProvider provider, string firstNodeID, string secondNodeID, IDComparisonType comparisonType = IDComparisonType.Default)
		{
			// A null provider yields false even for identical IDs, because this check comes first.
			if (provider == null)
				return false;

			// String equality runs before normalization, so identical IDs, including two nulls,
			// skip the provider call.
			if (firstNodeID == secondNodeID)
				return true;


			// Normalization can map different spellings to one key, depending on comparisonType.
			string left = provider.GetNodeIDComparisonKey(firstNodeID, comparisonType); // normalize left side
			string right = provider.GetNodeIDComparisonKey(secondNodeID, comparisonType); // normalize right side
			return String.CompareOrdinal(left, right) == 0;
		}

		/// <summary>
		/// Checks whether the specified node ID is contained in the sequence of source node IDs.
		/// </summary>
		/// <param name="sourceNodeIDs">source node ID to compare with.</param>
		/// <param name="nodeID">node ID to compare with.</param>
		/// <param name="comparisonType">Node ID normalization.</param>
		/// <param name="provider">File system provider.</param>
		/// <returns><see langword="true"/> if the node ID is found, otherwise <see langword="false"/>.</returns>
		public static bool ContainsNodeID(this IFileSystemProvider provider, IEnumerable<string> sourceNodeIDs, string nodeID, IDComparisonType comparisonType = IDComparisonType.Default)
		{
			if (provider == null || sourceNodeIDs == null)
				return false;

			// A null or empty nodeID is never reported as found, even if the sequence holds an
			// empty string.
			if (String.IsNullOrEmpty(nodeID))
				return false;

			// The target is normalized once. Each source ID is normalized per item, so the cost
			// grows with the sequence length.
			string normalized = provider.GetNodeIDComparisonKey(nodeID, comparisonType); // normalize value

			// start comparison without any optimizations
			foreach (string sourceNodeID in sourceNodeIDs)
			{
				string sourceID = provider.GetNodeIDComparisonKey(sourceNodeID, comparisonType); // normalize one source ID
				if (String.CompareOrdinal(normalized, sourceID) == 0)
					return true;
			}

			// no luck
			return false;
		}

		/// <summary>
		/// Checks that nodeID is the ancestor of another node.
		/// </summary>
		/// <param name="provider">The file system provider.</param>
		/// <param name="parentNodeID">The nodeID to be checked if it is parent of childNodeID.</param>
		/// <param name="childNodeID">The nodeID to use as the base id to retrieve the parent nodes.</param>
		/// <returns>true if parentNodeID is parent of childNodeID.</returns>
		public static bool IsNodeAncestorOf(this IFileSystemProvider provider, string parentNodeID, string childNodeID)
		{
			if (provider == null)
				return false;

			if (parentNodeID == null || childNodeID == null)
				return false; // not.

			// The walk starts at the child's parent, so a node never counts as its own ancestor.
			// It ends when GetParentNodeID returns null. Comparison is always Normalized, whatever
			// default other callers use.
			for (string testedNodeID = provider.GetParentNodeID(childNodeID); testedNodeID != null; testedNodeID = provider.GetParentNodeID(testedNodeID))
			{
				if (provider.GetNodeIDComparisonKey(parentNodeID, IDComparisonType.Normalized).Equals(provider.GetNodeIDComparisonKey(testedNodeID, IDComparisonType.Normalized), StringComparison.Ordinal))
					return true;
			}

			// no luck
			return false;
		}

		/// <summary>
		/// Gets an array of direct children node ids based on an array of descendant. Ex: [aaa, aaa/bbb, aaa/ccc] => [aaa]
		/// </summary>
		/// <param name="provider">The file system provider.</param>
		/// <param name="parentNodeID">The parent nodeid.</param>
		/// <param name="descendantNodeIDs">The node ids from which to retrieve the direct children.</param>
		/// <returns>An array of strings representing direct children.</returns>
		public static string[] GetDirectChildNodeIDs(this IFileSystemProvider provider, string parentNodeID, string[] descendantNodeIDs)
		{
			var result = new List<string>();
			var nodeIDsChecked = new HashSet<string>(StringComparer.Ordinal);

			string testedNodeID, parentNodeIDTest;
			// A null provider or a null array throws here or in the foreach, unlike the false
			// returned by the methods above.
			string tempParentNodeID = provider.GetNodeIDComparisonKey(parentNodeID, IDComparisonType.Normalized);

			foreach (string nodeID in descendantNodeIDs)
			{
				testedNodeID = nodeID;
				// Walks upward from each descendant while testedNodeID trails one level below
				// parentID. When parentID matches the parent, testedNodeID is the direct child.
				// For parent "aaa", [aaa/bbb, aaa/bbb/ccc] gives [aaa/bbb]. A descendant equal to
				// the parent, or outside it, adds nothing.
				for (string parentID = provider.GetParentNodeID(nodeID); parentID != null; parentID = provider.GetParentNodeID(parentID))
				{
					// get the normalized id to see if it's a parent.
					parentNodeIDTest = provider.GetNodeIDComparisonKey(parentID, IDComparisonType.Normalized);

					// found parent
					if (tempParentNodeID.Equals(parentNodeIDTest, StringComparison.Ordinal))
					{
						// Deduplicates by normalized key. The first spelling seen is the one kept
						// in the result.
						if (!provider.ContainsNodeID(result, testedNodeID, IDComparisonType.Normalized))
							result.Add(testedNodeID);
						break;
					}
					
					// don't check the node again, go to the next one
					if (!nodeIDsChecked.Add(parentNodeIDTest))
						break;

					// look for the parent.
					testedNodeID = parentID;
				}
			}


			return result.ToArray();
		}

		/// <summary>
		/// Gets an object used to compare node IDs.
		/// </summary>
		/// <param name="provider">The file system provider.</param>
		/// <param name="comparisonType">Comparison mode.</param>
		/// <returns>ID comparer.</returns>
		public static INodeIDComparer GetNodeIDComparer(this IFileSystemProvider provider, IDComparisonType comparisonType = IDComparisonType.Default)
		{
			// The provider is captured without a null check.
			return new NodeIDComparer(provider, comparisonType);
		}

		#region -=[Wrappers]=-
		#region ' GetFileReadingSupportInfoAsync '
		/// <summary>
		/// Gets file read strategy information asynchronously.
		/// </summary>
		/// <param name="provider">The file system provider.</param>
		/// <param name="fileNodeID">File node ID.</param>
		/// <param name="cancellationToken">The optional cancellation token to be used for cancelling the asynchronous operation.</param>
		/// <returns>Task which contains file reading support information and tasks in-memory result.</returns>
		public static async Task<FileReadingSupportInfo> GetFileReadingSupportInfoWithFileSizeAsync(this IFileSystemProvider provider, string fileNodeID, CancellationToken cancellationToken)
		{
			var info = await provider.GetFileReadingSupportInfoAsync(fileNodeID, cancellationToken).ConfigureAwait(false);
			// Only when the provider reports no size, the file is opened just to read Length, then
			// disposed. Stream.Length throws NotSupportedException on streams that cannot seek.
			// The size is written into the info object the provider returned.
			if (!info.FileSize.HasValue)
			{
				// Read stream to get file size
				using (var stream = await provider.OpenFileForReadingAsync(new FileReadingParameters {FileNodeID = fileNodeID}, cancellationToken).ConfigureAwait(false))
					info.FileSize = stream.Length;
			}
			return info;
		}
		#endregion ' GetFileReadingSupportInfoAsync '


		#region ' GetNodeByIDAsync '
		/// <summary>
		/// Gets a file system node with a specified ID asynchronously.
		/// </summary>
		/// <param name="provider">The file system provider.</param>
		/// <param name="id">File system node ID to get.</param>
		/// <param name="requiredProperties">Required node properties.</param>
		/// <param name="cancellationToken">The optional cancellation token to be used for cancelling the asynchronous operation.</param>
		/// <returns>Task which represents an asynchronous operation and tasks in-memory result.</returns>
		public static Task<IFileSystemNode> GetNodeByIDAsync(this IFileSystemProvider provider, string id, FileSystemNodeProperties requiredProperties, CancellationToken cancellationToken)
		{
			// A provider with native async support is used directly. Otherwise the synchronous
			// call is wrapped into a task.
			var asyncProvider = provider as IAsyncFileSystemProvider;
			if (asyncProvider != null)
				return asyncProvider.GetNodeByIDAsync(id, requiredProperties, cancellationToken);

			return AsyncBridge.RunAsynchronously(() => provider.GetNodeByID(id, requiredProperties), cancellationToken);
		}
		#endregion ' GetNodeByIDAsync '

		/// <summary>
		/// Gets a list of child file system nodes that reside under specified parent node.
		/// </summary>
		public static List<IFileSystemNode> GetChildNodesList(this IFileSystemProvider provider, string parentID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties requiredProperties)
		{
			// Copies eagerly, so the provider's sequence is enumerated exactly once, here.
			return new List<IFileSystemNode>(provider.GetChildNodes(parentID, options, requiredProperties));
		}

		#region ' GetChildNodesListAsync '

		/// <summary>
		/// Gets a list of immediate child file system nodes that reside under specified parent node asynchronously.
		/// </summary>
		/// <param name="provider">The file system provider.</param>
		/// <param name="parentID">Parent node ID.</param>
		/// <param name="options">Child file system nodes retrieval options.</param>
		/// <param name="requiredProperties">Required node properties.</param>
		/// <param name="cancellationToken">The optional cancellation token to be used for cancelling the asynchronous operation.</param>
		/// <returns>Task which represents an asynchronous operation and tasks in-memory result.</returns>
		public static Task<List<IFileSystemNode>> GetChildNodesListAsync(this IFileSystemProvider provider, string parentID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties requiredProperties, CancellationToken cancellationToken = default(CancellationToken))
		{
			var asyncProvider = provider as IAsyncFileSystemProvider;
			if (asyncProvider != null)
				return asyncProvider.GetChildNodesAsync(parentID, options, requiredProperties, cancellationToken).ToList();

			return AsyncBridge.RunAsynchronously(() => provider.GetChildNodesList(parentID, options, requiredProperties), cancellationToken);
		}

		#endregion ' GetChildNodesListAsync '

		#endregion -=[Wrappers]=-
	}
}

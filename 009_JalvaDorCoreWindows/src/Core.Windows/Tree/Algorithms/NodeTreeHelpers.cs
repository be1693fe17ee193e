/*
 * Reduces a set of node IDs to those the file system provider reports as existing, while keeping
 * provider calls few. It first links each requested node to its ancestors through GetParentNodeID.
 * Then, for each pending node, it probes only branching ancestors, marks nodes under a missing
 * ancestor as missing, and checks groups of siblings with one child listing instead of one call
 * each.
 */
using System.Collections.Generic;
using System.Linq;

using JalvaDor.Contracts.Files.FileSystem.Provider;

using Gapotchenko.FX.Linq;

/// <summary>
/// Filters a tree by removing all superfluous nodes that probably represent non-existent resources.
/// </summary>
static partial class NodeTreeHelpers
{
	static Dictionary<string, TreeNode> GenerateInitialFlatTreeFromNodeIDs (IFileSystemProvider fileSystemProvider, IEnumerable<string> nodeIDs, IEqualityComparer<string> idComparer)
	{		
		var flatTree = new Dictionary<string, TreeNode> (idComparer);
		foreach (var nodeID in nodeIDs)
		{
			flatTree[nodeID] = new TreeNode ()
			{
				Value = nodeID
			};
		}

		// Parent nodes collect in this separate dictionary, so the returned one holds only the
		// requested IDs; requested nodes reach their ancestors through Parent links.
		var allNodes = new Dictionary<string, TreeNode> (idComparer);
		GenerateInitialFlatTree (fileSystemProvider, allNodes, flatTree.Values);
		return flatTree;
	}

    static ICollection<TreeNode> GenerateInitialFlatTree (IFileSystemProvider fileSystemProvider, Dictionary<string, TreeNode> flatTree, ICollection<TreeNode> newItems)
    {        		
		var newFlatTreeItems = new List<TreeNode> ();

		// Linking stops at any level with fewer than two new nodes: if two requested nodes share
		// one parent P, P is the only new node at the next level and gets no parent itself.
		if (newItems.Count == 0 || newItems.Count == 1)
			return newFlatTreeItems;		

		foreach (var treeNode in newItems)
		{
			var parentNodeID = fileSystemProvider.GetParentNodeID (treeNode.Value);
			if (parentNodeID is not null)
			{
				if (!flatTree.TryGetValue (parentNodeID, out var parent))
				{
					parent = new TreeNode
					{
						Value = parentNodeID,
						Children = new List<TreeNode> ()
					};
					flatTree[parentNodeID] = parent;
					newFlatTreeItems.Add (parent);
				}

				treeNode.Parent = parent;
				parent.Children!.Add (treeNode);
			}
		}

		return GenerateInitialFlatTree (fileSystemProvider, flatTree, newFlatTreeItems);
	}

	public static ISet<string> FilterExistingNodes (this IFileSystemProvider fileSystemProvider, IEnumerable<string> nodeIDs, IEqualityComparer<string> idComparer)
	{
		// Memoize lets the IDs be enumerated three times without recomputing the source.
		nodeIDs = nodeIDs.Memoize ();

		var existingNodeIDs = new HashSet<string> (nodeIDs, idComparer);
		var pendingNodeIDs = new HashSet<string> (nodeIDs, idComparer);
		var flatTree = GenerateInitialFlatTreeFromNodeIDs (fileSystemProvider, nodeIDs, idComparer);
		var existenceCache = new Dictionary<string, bool> (idComparer);

		while (pendingNodeIDs.Count > 0)
		{
			var node = flatTree[pendingNodeIDs.First ()];

			// Collect the ancestors starting from the topmost one.
			var ancestors = new List<TreeNode> ();
			for (var ancestor = node.Parent; ancestor != null; ancestor = ancestor.Parent)
				ancestors.Insert (0, ancestor);

			bool? ancestorsExist = null;
			foreach (var ancestor in ancestors)
			{
				// An ancestor with one child is not probed, since checking that single descendant
				// already shows whether the path is there. Probe results are cached by ID.
				if (ancestor.Children!.Count != 1)
				{
					if (!existenceCache.TryGetValue (ancestor.Value, out var ancestorExists))
					{
						ancestorExists = fileSystemProvider.DoesNodeExist (ancestor.Value);
						existenceCache[ancestor.Value] = ancestorExists;
					}

					if (!ancestorExists)
					{
						ancestorsExist = false;
						break;
					}
				}
			}

			bool? nodeExists = null;
			if (ancestorsExist ?? true)
			{
				var parent = node.Parent;
				// ShouldCountSibling decides which siblings count. With more than two, one listing
				// replaces a check per sibling, and every sibling, this node included, leaves the
				// pending set here, so nodeExists stays null.
				if (parent != null && parent.Children!.Count (ShouldCountSibling) > 2)
				{
					// Check all siblings at once by listing the children of their parent.
					var childNodeIDs = new HashSet<string> (
						fileSystemProvider.GetChildNodeIDs (
							parent.Value,
							new FileSystemChildNodeRetrievalOptions
							{
								RetrievalMode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly
							}),
						idComparer);

					foreach (var sibling in parent.Children)
					{
						if (!childNodeIDs.Contains (sibling.Value))
							existingNodeIDs.Remove (sibling.Value);
						pendingNodeIDs.Remove (sibling.Value);
					}
				}
				else
				{
					nodeExists = fileSystemProvider.DoesNodeExist (node.Value);
					// Caching by ID lets a requested node that is also another node's ancestor
					// skip a second probe.
					existenceCache[node.Value] = nodeExists.Value;
				}
			}
			else
			{
				nodeExists = false;
			}

			if (nodeExists.HasValue)
			{
				if (!nodeExists.Value)
					existingNodeIDs.Remove (node.Value);
				pendingNodeIDs.Remove (node.Value);
			}
		}

		// The result starts as all requested IDs and only shrinks.
		return existingNodeIDs;
	}

	/// <summary>
	/// Equality and hash code both follow Value.
	/// </summary>
	sealed class TreeNode
	{
		public string Value { get; set; } = null!;

		public TreeNode? Parent { get; set; }

		public List<TreeNode>? Children { get; set; }

		public override int GetHashCode ()
		{
			if (Value == null)
				return 0;
			return Value.GetHashCode ();
		}

		public override bool Equals (object? obj)
		{
			var other = obj as TreeNode;
			if (other == null)
				return false;
			return string.Compare (Value, other.Value) == 0;
		}
	}
}

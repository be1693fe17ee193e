using System;
using System.Collections.Generic;

using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Contracts.FileSystem.Provider
{
	public static class FileSystemProviderExtensions
	{
		public static bool CompareNodesByID(this IFileSystemProvider provider,
											string firstNodeID, string secondNodeID,
											IDComparisonType comparisonType = IDComparisonType.Default)
		{
			// A null provider gives false even for identical IDs.
			if (provider == null)
				return false;

			// Identical strings, or both null, return true without consulting the provider.
			if (firstNodeID == secondNodeID)
				return true;

			string firstKey = provider.GetNodeIDComparisonKey(firstNodeID, comparisonType);
			string secondKey = provider.GetNodeIDComparisonKey(secondNodeID, comparisonType);

			// Perform a case-sensitive comparison because we have no other alternative
			return (StringComparer.Ordinal.Compare(firstKey, secondKey) == 0);
		}

		public static bool ContainsNodeID(this IFileSystemProvider provider,
										  IEnumerable<string> sourceNodeIDs, string nodeID,
										  IDComparisonType comparisonType = IDComparisonType.Default)
		{
			if (provider == null || sourceNodeIDs == null)
				return false;

			// A null or empty ID is never reported as contained, even if the list holds one.
			if (String.IsNullOrEmpty(nodeID))
				return false;


			string nodeIDKey = provider.GetNodeIDComparisonKey(nodeID, comparisonType);

			foreach (string otherNodeID in sourceNodeIDs)
			{
				string otherNodeIDKey = provider.GetNodeIDComparisonKey(otherNodeID, comparisonType);

				// Perform a case-sensitive comparison because we have no other alternative
				if (StringComparer.Ordinal.Compare(nodeIDKey, otherNodeIDKey) == 0)
					return true;
			}


			return false;
		}

		public static bool IsNodeAncestorOf(this IFileSystemProvider provider,
											string parentNodeID, string childNodeID)
		{
			if (provider == null)
				return false;

			if ((parentNodeID == null) || (childNodeID == null))
				return false;

			// The walk starts at the child's parent, so a node is never its own ancestor and equal
			// IDs give false.
			for (string iterationNodeID = provider.GetParentNodeID(childNodeID);
				 iterationNodeID != null;
				 iterationNodeID = provider.GetParentNodeID(iterationNodeID))
			{
				if (provider.GetNodeIDComparisonKey(parentNodeID, IDComparisonType.Normalized).Equals(provider.GetNodeIDComparisonKey(iterationNodeID,
																		   IDComparisonType.Normalized),
										  StringComparison.Ordinal))
				{
					return true;
				}
			}

			return false;
		}

		// This function returns direct child node IDs of the specified container node ID for the given set of node IDs
		// (not constrained into the subtree of the container node ID). The set of node IDs can cover all descendant nodes.
		// The current way of implementing this function costs O(h) where h is the height of the container relative to the descendant nodes.
		public static string[] GetDirectChildNodeIDs(this IFileSystemProvider provider,
													 string parentNodeID, string[] descendantNodeIDs)
		{
			List<string> directChildNodeIDs = new List<string>();
			HashSet<string> visitedNodeIDs = new HashSet<string>(StringComparer.Ordinal);
			string normalizedParentNodeID = provider.GetNodeIDComparisonKey(parentNodeID, IDComparisonType.Normalized);


			// For example, with container P, descendant X under A under P and descendant B under
			// P, the result is [A, B].
			foreach (string descendantNodeID in descendantNodeIDs)
			{
				string lastNodeID = descendantNodeID;


				// We are going to visit all parent nodes of this descendant node and stop when
				// we visit the desired parent directory (the one whose direct children we are looking for).
				// On the way, we are going to remember the (normalized) IDs of the visited node IDs so
				// that we can detect loops in the tree.
				for (string currentNodeID = provider.GetParentNodeID(descendantNodeID);
					 currentNodeID != null;
					 currentNodeID = provider.GetParentNodeID(currentNodeID))
				{
					string normalizedCurrentNodeID = provider.GetNodeIDComparisonKey(
														 currentNodeID, IDComparisonType.Normalized);

					// Children are deduplicated under Normalized comparison, so two spellings of
					// one child yield only the first seen.
					if (normalizedParentNodeID.Equals(normalizedCurrentNodeID, StringComparison.Ordinal))
					{
						// We have found the direct child
						if (!provider.ContainsNodeID(directChildNodeIDs, lastNodeID, IDComparisonType.Normalized))
							directChildNodeIDs.Add(lastNodeID);
						break;
					}


					// The visited set is shared by all descendants, so a later chain stops at an
					// ancestor an earlier chain already passed; that earlier walk has already
					// recorded any direct child found above it.
					if (!visitedNodeIDs.Add(normalizedCurrentNodeID))
					{
						// This probably indicates a loop in the tree - we have visited this node ID before.
						// In this case we must stop visiting ancestors of this descendant node.
						break;
					}

					// lastNodeID stays one step below currentNodeID, so when the container matches
					// it holds the direct child in its unnormalized form; a descendant directly
					// under the container is returned itself.
					lastNodeID = currentNodeID;
				}
			}


			return directChildNodeIDs.ToArray();
		}

		public static INodeIDComparer GetNodeIDComparer(this IFileSystemProvider provider,
														IDComparisonType comparisonType = IDComparisonType.Default)
		{
			return new NodeIDComparer(provider, comparisonType);
		}
	}
}

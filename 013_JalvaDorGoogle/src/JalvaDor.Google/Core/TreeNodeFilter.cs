/*
 * Reduces a set of node IDs to those that exist in a file-system provider while limiting provider
 * calls. BuildTree wraps each input ID in a TreeNodeEntry, and AttachParents links the entries
 * level by level to shared parent entries from GetParentNodeID. FilterExistingNodeIDs then settles
 * pending IDs. A missing ancestor that has more than one child marks a node missing without
 * querying it. A parent with more than two input children is listed once, and its children are
 * settled from that listing. Any other node is queried directly. Answers are cached per ID.
 */
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Gapotchenko.FX.Linq;
using System.Collections.Generic;
using System.Linq;

static partial class TreeNodeFilter
{
    /// <summary>
    /// A duplicate ID (under the comparer) overwrites the earlier entry, so each distinct ID has
    /// one entry. Parent entries live in a separate map, so an input that is also a parent gets a
    /// second entry object.
    /// </summary>
    static Dictionary<string, TreeNodeEntry> BuildTree(IFileSystemProvider provider, IEnumerable<string> nodeIDs, IEqualityComparer<string> comparer)
    {
        var entries = new Dictionary<string, TreeNodeEntry>(comparer);
        foreach (var nodeID in nodeIDs)
        {
            var entry = new TreeNodeEntry();
            entry.SetId(nodeID);
            entries[nodeID] = entry;
        }

        var parents = new Dictionary<string, TreeNodeEntry>(comparer);
        AttachParents(provider, parents, entries.Values);
        return entries;
    }

    /// <summary>
    /// Recursion stops once a level yields fewer than two entries. If inputs x and y share parent
    /// p, p is the only new parent, and p's own parent is never looked up. The parents map is
    /// shared across levels, so a parent made for an input can later gain non-input children.
    /// </summary>
    static ICollection<TreeNodeEntry> AttachParents(IFileSystemProvider provider, Dictionary<string, TreeNodeEntry> parents, ICollection<TreeNodeEntry> entries)
    {
        var newParents = new List<TreeNodeEntry>();
        if (entries.Count == 0 || entries.Count == 1)
            return newParents;

        foreach (var entry in entries)
        {
            var parentID = provider.GetParentNodeID(entry.GetId());
            // A node whose parent ID is null stays a root.
            if (parentID != null)
            {
                TreeNodeEntry parent;
                if (!parents.TryGetValue(parentID, out parent))
                {
                    parent = new TreeNodeEntry();
                    parent.SetId(parentID);
                    parent.SetChildren(new List<TreeNodeEntry>());
                    parents[parentID] = parent;
                    newParents.Add(parent);
                }

                entry.SetParent(parent);
                parent.GetChildren().Add(entry);
            }
        }

        return AttachParents(provider, parents, newParents);
    }

    public static ISet<string> FilterExistingNodeIDs(this IFileSystemProvider provider, IEnumerable<string> nodeIDs, IEqualityComparer<string> comparer)
    {
        // Memoize makes the sequence enumerate once, so result, pending and the tree see the same
        // items.
        nodeIDs = nodeIDs.Memoize();

        // result starts with every input and loses IDs found missing. Each pass removes at least
        // the chosen entry from pending, so the loop ends.
        var result = new HashSet<string>(nodeIDs, comparer);
        var pending = new HashSet<string>(nodeIDs, comparer);
        var entries = BuildTree(provider, nodeIDs, comparer);
        var existence = new Dictionary<string, bool>(comparer);

        while (pending.Count > 0)
        {
            var entry = entries[pending.First()];

            var ancestors = new List<TreeNodeEntry>();
            // Ancestors are ordered root-first, and the first missing one stops the scan.
            for (var ancestor = entry.GetParent(); ancestor != null; ancestor = ancestor.GetParent())
                ancestors.Insert(0, ancestor);

            bool? ancestorsExist = null;
            foreach (var ancestor in ancestors)
            {
                // An ancestor with exactly one child is not queried, and the node's own query
                // settles that branch. An ancestor with several children is queried once and
                // cached, so a missing one marks every later node under it as missing.
                if (ancestor.GetChildren().Count != 1)
                {
                    bool exists;
                    if (!existence.TryGetValue(ancestor.GetId(), out exists))
                    {
                        exists = provider.DoesNodeExist(ancestor.GetId());
                        existence[ancestor.GetId()] = exists;
                    }

                    if (!exists)
                    {
                        ancestorsExist = false;
                        break;
                    }
                }
            }

            bool? nodeExists = null;
            if (!ancestorsExist.HasValue || ancestorsExist.Value)
            {
                var parent = entry.GetParent();
                // With more than two input siblings, one GetChildNodeIDs call replaces separate
                // queries; five inputs under one parent cost one listing instead of five
                // DoesNodeExist calls. All the parent's children leave pending, the current entry
                // included, and nodeExists stays null so the block below is skipped.
                if (parent != null && parent.GetChildren().Where(IsInputNode).Count() > 2)
                {
                    var childIDs = new HashSet<string>(
                        provider.GetChildNodeIDs(
                            parent.GetId(),
                            new FileSystemChildNodeRetrievalOptions { RetrievalMode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly }),
                        comparer);

                    foreach (var sibling in parent.GetChildren())
                    {
                        if (!childIDs.Contains(sibling.GetId()))
                            result.Remove(sibling.GetId());
                        pending.Remove(sibling.GetId());
                    }
                }
                else
                {
                    nodeExists = provider.DoesNodeExist(entry.GetId());
                    // Caches the answer by ID, so a later node whose ancestor has this ID reuses
                    // it.
                    existence[entry.GetId()] = nodeExists.Value;
                }
            }
            else
            {
                // A missing ancestor marks the node missing without querying it.
                nodeExists = false;
            }

            if (nodeExists.HasValue)
            {
                if (!nodeExists.Value)
                    result.Remove(entry.GetId());
                pending.Remove(entry.GetId());
            }
        }

        return result;
    }

    sealed partial class TreeNodeEntry
    {
        string m_Id;
        TreeNodeEntry m_Parent;
        List<TreeNodeEntry> m_Children;

        /// <summary>
        /// Equals compares IDs with string.Compare, which is case-sensitive and culture-aware, not
        /// with the comparer given to FilterExistingNodeIDs. The maps here are keyed by string, so
        /// these overrides do not affect them.
        /// </summary>
        public override int GetHashCode()
        {
            if (GetId() == null)
                return 0;
            return GetId().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as TreeNodeEntry;
            if (other == null)
                return false;
            return string.Compare(GetId(), other.GetId()) == 0;
        }
    }
}

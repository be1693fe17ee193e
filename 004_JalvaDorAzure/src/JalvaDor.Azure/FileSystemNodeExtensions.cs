/*
 * Decides which of a set of file system node IDs exist, using fewer provider calls than one
 * existence check per ID. Each requested ID becomes a leaf probe node, and ancestors found through
 * GetParentNodeID are linked above the leaves into a tree. GetExistingNodes then handles one
 * unsettled ID at a time. It checks that ID's ancestors root first and stops at the first missing
 * one. Groups of more than two sibling IDs are settled with a single child listing, and any other
 * ID gets its own check. Ancestor results are cached, so an ancestor shared by several IDs is
 * queried only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gapotchenko.FX.Linq;

using JalvaDor.Contracts.Files.FileSystem.Provider;

static partial class FileSystemNodeExtensions
{
    static Dictionary<string, FileSystemTreeNode> SetupProbeNodes(IFileSystemProvider itemProvider, IEnumerable<string> ids, IEqualityComparer<string> idComparer)
    {
        // Keyed by the caller's comparer, so IDs it treats as equal share one probe, and the later
        // ID overwrites the earlier one.
        var probeNodes = new Dictionary<string, FileSystemTreeNode>(idComparer);

        foreach (var id in ids)
            probeNodes[id] = new FileSystemTreeNode { ID = id };

        {
            // Starts empty, so the probes for requested IDs are never looked up as parents; every
            // parent probe is created fresh by the recursive overload.
            var idToProbeNodes = new Dictionary<string, FileSystemTreeNode>(idComparer);
            SetupProbeNodes(itemProvider, idToProbeNodes, probeNodes.Values);
            // The tree exists only through the Parent and Children links set in place, so these
            // leaf probes are enough to reach it.
            return probeNodes;
        }
    }

    /// <summary>
    /// Builds one level of the ancestor tree per call. Probes with the same parent ID share one
    /// parent probe, and the parents created at this level become the input to the next call.
    /// </summary>
    static ICollection<FileSystemTreeNode> SetupProbeNodes(
        IFileSystemProvider itemProvider,
        Dictionary<string, FileSystemTreeNode> idToProbeNodes,
        ICollection<FileSystemTreeNode> probesToSetup)
    {
        var createdProbes = new List<FileSystemTreeNode>();

        // Recursion stops once a level has fewer than two probes, and such probes get no parent.
        // For example, IDs a/x and a/y produce parent a, and the next call receives only a and
        // stops. A lone requested ID likewise gets no parent and is later checked directly.
        if (probesToSetup.Count == 0 || probesToSetup.Count == 1)
            return createdProbes;

        foreach (var probe in probesToSetup)
        {
            string parentID = itemProvider.GetParentNodeID(probe.ID);
            // A null parent ID marks a root, whose probe keeps a null Parent and so ends the chain
            // built in GetExistingNodes.
            if (parentID != null)
            {
                FileSystemTreeNode parentProbe;
                if (!idToProbeNodes.TryGetValue(parentID, out parentProbe))
                {
                    parentProbe = new FileSystemTreeNode { ID = parentID };
                    // Parent probes get a Children list, while requested-ID probes keep Children
                    // null; GetExistingNodes relies on this to count only requested siblings.
                    parentProbe.Children = new List<FileSystemTreeNode>();
                    idToProbeNodes[parentID] = parentProbe;
                    createdProbes.Add(parentProbe);
                }
                probe.Parent = parentProbe;
                parentProbe.Children.Add(probe);
            }
        }

        return SetupProbeNodes(itemProvider, idToProbeNodes, createdProbes);
    }

    /// <summary>
    /// Returns a set of file system multiple items that actually exist.
    /// </summary>
    /// <param name="itemProvider">The file system provider's item.</param>
    /// <param name="ids">The item IDs.</param>
    /// <param name="idComparer">The IDs comparer.</param>
    /// <returns>The set of file system multiple items that actually exist.</returns>
    public static ISet<string> GetExistingNodes(this IFileSystemProvider itemProvider, IEnumerable<string> ids, IEqualityComparer<string> idComparer)
    {
        // Avoid multiple enumeration of the argument.
        ids = ids.Memoize();

        // Every ID starts out assumed to exist and is removed only when found missing.
        var existingIDs = new HashSet<string>(ids, idComparer);
        // Each pass of the loop below removes at least the current ID from this set, so the loop
        // ends.
        var nonProbedItems = new HashSet<string>(ids, idComparer);

        var probeNodes = SetupProbeNodes(itemProvider, ids, idComparer);

        // Holds DoesNodeExist results by ID, so an ancestor shared by many requested IDs is
        // checked only once.
        var existCache = new Dictionary<string, bool>(idComparer);

        while (nonProbedItems.Count > 0)
        {
            var currentProbeNode = probeNodes[nonProbedItems.First()];

            var orderedProbeChain = new List<FileSystemTreeNode>();
            // Build an ordered chain of the parent probe nodes of the current probe node.
            // The chain is ordered by probe node depth such that the root is placed in front of the chain.
            {
                var probeNode = currentProbeNode.Parent;
                while (probeNode != null)
                {
                    orderedProbeChain.Insert(0, probeNode);
                    probeNode = probeNode.Parent;
                }
            }

            bool? exists = null;

            // Find a non-existing parent node.
            foreach (var probeNode in orderedProbeChain)
            {
                // An ancestor with one child is skipped, because if it were missing, the node
                // below it would be missing too and that node's own check would show it.
                if (probeNode.Children.Count == 1)
                    continue;

                bool nodeExists;
                if (!existCache.TryGetValue(probeNode.ID, out nodeExists))
                {
                    nodeExists = itemProvider.DoesNodeExist(probeNode.ID);
                    existCache[probeNode.ID] = nodeExists;
                }

                if (!nodeExists)
                {
                    exists = false;
                    // Nothing below a missing node can exist, so deeper ancestors need no query.
                    break;
                }
            }

            bool? currentExists = null;

            if (exists != false)
            {
                // Counts only requested-ID siblings. With three or more, one GetChildNodeIDs call
                // on the parent replaces that many DoesNodeExist calls; two siblings are still
                // checked one by one.
                if (currentProbeNode.Parent != null &&
                    currentProbeNode.Parent.Children.Where(c => c.Children == null).Count() > 2)
                {
                    // Many sibling nodes are probed.
                    // Enumerate the children of the parent node at once to remove them from probing.

                    var existingChildIDs = new HashSet<string>(
                        itemProvider.GetChildNodeIDs(
                            currentProbeNode.Parent.ID,
                            new FileSystemChildNodeRetrievalOptions { RetrievalMode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly }),
                        idComparer);

                    // Every child of the parent is settled here, the current ID included, which is
                    // why currentExists stays null on this path.
                    foreach (var childProbeNode in currentProbeNode.Parent.Children)
                    {
                        if (!existingChildIDs.Contains(childProbeNode.ID))
                            existingIDs.Remove(childProbeNode.ID);
                        nonProbedItems.Remove(childProbeNode.ID);
                    }
                }
                else
                {
                    // Node existence needs to be verified.
                    currentExists = itemProvider.DoesNodeExist(currentProbeNode.ID);
                    existCache[currentProbeNode.ID] = currentExists.Value;
                }
            }
            else
            {
                // A missing ancestor settles the current ID as missing without asking the
                // provider.
                currentExists = false;
            }

            if (currentExists.HasValue)
            {
                if (!currentExists.Value)
                    existingIDs.Remove(currentProbeNode.ID);
                nonProbedItems.Remove(currentProbeNode.ID);
            }
        }

        return existingIDs;
    }

    sealed partial class FileSystemTreeNode
    {
        string m_ID;

        FileSystemTreeNode m_Parent;

        List<FileSystemTreeNode> m_Children;

        /// <summary>
        /// Hashing and equality both depend on ID alone; a null ID hashes to 0 and equals another
        /// null ID.
        /// </summary>
        public override int GetHashCode()
        {
            if (ID == null)
                return 0;
            else
                return ID.GetHashCode();
        }

        public override bool Equals(object other)
        {
            FileSystemTreeNode item = other as FileSystemTreeNode;
            if (item == null)
                return false;
            // String.Compare here is culture-sensitive and case-sensitive, independent of the
            // comparer passed to GetExistingNodes.
            return String.Compare(ID, item.ID) == 0;
        }
    }
}

/*
 * Works out which of a set of file system node IDs still exist while making fewer provider calls
 * than one existence check per ID. It first builds a partial tree by asking the provider for each
 * node's parent, level by level. It then settles the pending IDs one at a time. A missing ancestor
 * rules a node out without querying the node itself, and a parent with three or more listed
 * children is settled with one directory listing. Existence answers are cached by ID for the
 * length of one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gapotchenko.FX.Linq;

using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;

internal static class FileTreeHelper
{
    /// <summary>
    /// Maps each distinct input ID, as judged by the comparer, to a leaf TreeNode whose ChildNodes
    /// stays null. The recursive overload then attaches parent chains to those leaves, and only the
    /// leaves are in the returned map.
    /// </summary>
    private static Dictionary<string, TreeNode> CreateInitialNodeMap(IFileSystemProvider provider, IEnumerable<string> nodeIDs,
        IEqualityComparer<string> comparer)
    {
        Dictionary<string, TreeNode> nm = new Dictionary<string, TreeNode>(comparer);

        foreach (string nid in nodeIDs)
            nm[nid] = new TreeNode { Value = nid };

        Dictionary<string, TreeNode> dic = new Dictionary<string, TreeNode>(comparer);

        CreateInitialNodeMap(provider, dic, nm.Values);

        return nm;
    }

    /// <summary>
    /// Builds one level per call: each node gets its parent from the provider, parents are shared
    /// through existing, and parents first seen in this round become the next call's children. The
    /// climb stops once a round has fewer than two nodes. With /a/x and /a/y the shared /a is
    /// created but its own parent is never looked up, and a lone input ID gets no parent at all.
    /// </summary>
    private static ICollection<TreeNode> CreateInitialNodeMap(IFileSystemProvider provider,
        Dictionary<string, TreeNode> existing, ICollection<TreeNode> children)
    {
        string parentNodeID;
        TreeNode parentNode;

        List<TreeNode> pnl = new List<TreeNode>();

        if (children.Count == 0 || children.Count == 1)
            return pnl;

        foreach (TreeNode deppy in children)
        {
            parentNodeID = provider.GetParentNodeID(deppy.Value);

            if (parentNodeID == null)
                continue;

            if (!existing.TryGetValue(parentNodeID, out parentNode))
            {
                parentNode = new TreeNode { Value = parentNodeID, ChildNodes = new List<TreeNode>() };
                existing[parentNodeID] = parentNode;

                pnl.Add(parentNode);
            }

            deppy.ParentNode = parentNode;
            parentNode.ChildNodes.Add(deppy);
        }

        return CreateInitialNodeMap(provider, existing, pnl);
    }

    public static ISet<string> GetExistingNodeIDs(this IFileSystemProvider provider, IEnumerable<string> nodeIDs, IEqualityComparer<string> comparer)
    {
        // Memoize caches the sequence, so the passes below enumerate the source only once.
        nodeIDs = nodeIDs.Memoize();

        // dNodes starts with every ID and loses those found missing. workCopy holds the IDs still
        // undecided, and visitationInfo caches DoesNodeExist answers.
        HashSet<string> dNodes = new HashSet<string>(nodeIDs, comparer);
        HashSet<string> workCopy = new HashSet<string>(nodeIDs, comparer);

        var visitationInfo = new Dictionary<string, bool>(comparer);

        Dictionary<string, TreeNode> dependency = CreateInitialNodeMap(provider, nodeIDs, comparer);

        while (workCopy.Count > 0)
        {
            TreeNode curNode = dependency[workCopy.First()];
            List<TreeNode> upMap = new List<TreeNode>();
            for (TreeNode d = curNode.ParentNode; d != null; d = d.ParentNode)
                upMap.Insert(0, d);

            bool? exists = null;

            foreach (TreeNode d in upMap)
            {
                // An ancestor with exactly one child node is skipped. For any other ancestor, a
                // cached or freshly queried false answer marks the current node missing.
                if ((d.ChildNodes.Count != 1) && !(visitationInfo.TryGetValue(d.Value, out bool exst) ? exst : visitationInfo[d.Value] = provider.DoesNodeExist(d.Value)))
                {
                    exists = false;
                    break;
                }
            }

            if (exists == null || exists.Value)
            {
                if (curNode.ParentNode != null)
                {
                    // With three or more siblings, one direct-children listing settles them all,
                    // so five files in one folder cost one GetChildNodeIDs call instead of five
                    // DoesNodeExist calls. Siblings absent from the listing leave the result, and
                    // every sibling leaves the work set.
                    if (curNode.ParentNode.ChildNodes.Where(c => c.Value != null).Count() > 2)
                    {
                        var grandChildren = new HashSet<string>(provider.GetChildNodeIDs(curNode.ParentNode.Value, new FileSystemChildNodeRetrievalOptions { RetrievalMode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly }), comparer);
                        foreach (TreeNode uncle in curNode.ParentNode.ChildNodes)
                        {
                            if (!grandChildren.Contains(uncle.Value))
                            {
                                dNodes.Remove(uncle.Value);
                            }
                            workCopy.Remove(uncle.Value);
                        }
                        continue;
                    }
                }

                exists = visitationInfo[curNode.Value] = provider.DoesNodeExist(curNode.Value);
            }

            // At this point exists always holds an answer, so the node is settled.
            if (exists != null)
            {
                if (!exists.Value)
                    dNodes.Remove(curNode.Value);
                workCopy.Remove(curNode.Value);
            }
        }

        return dNodes;
    }

    /// <summary>
    /// ChildNodes is null for input leaves and a list for parents created during the climb.
    /// Equality compares Value with string.Compare, and a null Value hashes to 0.
    /// </summary>
    private sealed class TreeNode
    {
        public string Value { get; set; }
        public TreeNode ParentNode { get; set; }
        public List<TreeNode> ChildNodes { get; set; }

        public override int GetHashCode()
        {
            if (Value == null)
                return 0;

            return Value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            TreeNode other = obj as TreeNode;
            if (other == null)
                return false;

            return string.Compare(Value, other.Value) == 0;
        }
    }
}

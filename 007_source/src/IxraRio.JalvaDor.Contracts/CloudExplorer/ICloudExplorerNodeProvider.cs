/*
 * Supplies a tree of explorer nodes addressed by string id: the root id, child and parent ids, an
 * ancestry test, lookup of a node by id, a Priority value, and an update request for a single
 * node.
 */
using System;

namespace JalvaDor.Contracts.CloudExplorer
{
    public interface ICloudExplorerNodeProvider
    {
        int Priority { get; }
        String GetRootNodeId();
        String[] GetChildNodeIds(String parentId);
        String GetParentNodeId(String childId);
        Boolean IsDirectOrIndirectChild(String parentId, String childId);
        ICloudExplorerNode GetNodeById(String id);
        Boolean TryGetNodeById(String id, out ICloudExplorerNode node);
        void UpdateNode(String nodeId);
    }
}

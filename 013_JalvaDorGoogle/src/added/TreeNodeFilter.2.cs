// Added: the lost half of TreeNodeFilter (src/JalvaDor.Google/Core/TreeNodeFilter.cs): the accessors of its tree
// entries, and which entries stand for the node IDs it was given (the parents it adds for them hold a child list).
using System.Collections.Generic;

static partial class TreeNodeFilter
{
    static bool IsInputNode(TreeNodeEntry entry) => entry.GetChildren() == null;

    sealed partial class TreeNodeEntry
    {
        public string GetId() => m_Id;

        public void SetId(string value) => m_Id = value;

        public TreeNodeEntry GetParent() => m_Parent;

        public void SetParent(TreeNodeEntry value) => m_Parent = value;

        public List<TreeNodeEntry> GetChildren() => m_Children;

        public void SetChildren(List<TreeNodeEntry> value) => m_Children = value;
    }
}

// Missing from the first commit: the members of FileSystemNodeExtensions.FileSystemTreeNode (the probe tree of
// GetExistingNodes) over the fields its other half declares.
using System.Collections.Generic;

static partial class FileSystemNodeExtensions
{
    sealed partial class FileSystemTreeNode
    {
        public string ID { get => m_ID; set => m_ID = value; }
        public FileSystemTreeNode Parent { get => m_Parent; set => m_Parent = value; }
        public List<FileSystemTreeNode> Children { get => m_Children; set => m_Children = value; }
    }
}

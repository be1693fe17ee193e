/*
 * Scope of child retrieval: direct children only, or all children.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public enum FileSystemChildNodeRetrievalMode
    {
        DirectChildrenOnly,
        AllChildren
    }
}

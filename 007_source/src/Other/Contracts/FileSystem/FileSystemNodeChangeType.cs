/*
 * Kinds of node change, from Added at 0 through ContainerContentsChanged at 4.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public enum FileSystemNodeChangeType
    {
        Added,
        Removed,
        Renamed,
        Changed,
        ContainerContentsChanged
    }
}

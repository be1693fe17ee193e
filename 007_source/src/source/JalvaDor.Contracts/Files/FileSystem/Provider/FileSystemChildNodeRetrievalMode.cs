/*
 * Chooses direct children only, all children, or a flat listing.
 */
namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
    public enum FileSystemChildNodeRetrievalMode
    {
        DirectChildrenOnly,
        AllChildren,
        FlatListing
    }
}

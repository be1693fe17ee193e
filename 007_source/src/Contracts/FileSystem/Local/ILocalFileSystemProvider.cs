/*
 * Extends the general file system provider with lookups that return local nodes carrying drive
 * information. Callers choose which general and which local properties they need through two
 * separate flag sets.
 */
using JalvaDor.Contracts.FileSystem.Provider;

namespace JalvaDor.Contracts.FileSystem.Local
{
    public interface ILocalFileSystemProvider : IFileSystemProvider
    {
        /// <summary>
        /// Child listing shaped by the options, such as filter pattern and retrieval mode.
        /// </summary>
        ILocalFileSystemNode[] GetChildNodes(string parentID,
                                             FileSystemChildNodeRetrievalOptions options,
                                             FileSystemNodeProperties requiredProperties,
                                             LocalFileSystemNodeProperties requiredLocalProperties);

        /// <summary>
        /// Single-node lookup by ID, with the same two property flag sets as the child listing.
        /// </summary>
        ILocalFileSystemNode GetNodeByID(string id,
                                         FileSystemNodeProperties requiredProperties,
                                         LocalFileSystemNodeProperties requiredLocalProperties);
    }
}

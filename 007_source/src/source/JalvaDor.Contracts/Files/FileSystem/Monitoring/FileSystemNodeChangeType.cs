namespace JalvaDor.Contracts.Files.FileSystem.Monitoring
{
    public enum FileSystemNodeChangeType
    {
        /// <summary>
        /// A file system node has the new parent.
        /// </summary>
        Added,

        /// <summary>
        /// A file system node was removed from its parent.
        /// </summary>
        Removed,

        /// <summary>
        /// A file system node was renamed.
        /// </summary>
        Renamed,

        /// <summary>
        /// A file system node was changed.
        /// </summary>
        Changed,

        /// <summary>
        /// Contents of a file system container were changed. Child files and/or containers were added and/or removed.
        /// </summary>
        ContainerContentsChanged
    }
}

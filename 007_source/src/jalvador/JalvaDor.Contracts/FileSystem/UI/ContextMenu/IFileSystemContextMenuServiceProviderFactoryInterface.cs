namespace JalvaDor.Contracts.FileSystem.UI.ContextMenu
{
    /// <summary>
    /// The file system context menu service provider factory interface.
    /// </summary>
    public interface IFileSystemContextMenuServiceProviderFactory
    {
        /// <summary>
        /// Gets the priority for resolving the provider where the order matters.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        int Priority { get; }


        /// <summary>
        /// Attempts to get a provider for a given file system UI.
        /// </summary>
        /// <param name="ui">The file system UI.</param>
        /// <param name="provider">The provider or null.</param>
        /// <returns>A value indicating whether the provider was resolved.</returns>
        bool TryGetProvider(IFileSystemUI ui, out IFileSystemContextMenuServiceProvider provider);
    }
}

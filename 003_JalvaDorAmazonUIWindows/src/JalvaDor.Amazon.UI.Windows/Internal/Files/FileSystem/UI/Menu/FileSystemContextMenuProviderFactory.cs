using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using JalvaDor.Amazon.Contracts.Connection;
using DirectoryCreation;


/// <summary>
/// An implementation of the <see cref="IFileSystemContextMenuServiceProviderFactory"/>
/// interface providing the context menu for Amazon.
/// </summary>
[Export(typeof(IFileSystemContextMenuServiceProviderFactory))]
internal sealed class FileSystemContextMenuProviderFactory : IFileSystemContextMenuServiceProviderFactory
{
    #region Fields

    [Import]
    private IComponentCompositionService _compositionService = null;
    [Import]
    private IAmazonConnectionService _cloudConnectionService = null;
    private IFileSystemContextMenuServiceProvider _provider;

    #endregion

    #region IFileSystemContextMenuServiceProviderFactory Members

    /// <summary>
    /// Tries to get the file system context menu service provider.
    /// </summary>
    public bool TryGetProvider(
        IFileSystemUI fileSystemUI,
        out IFileSystemContextMenuServiceProvider contextMenuServiceProvider)
    {
        // Check the file service provider and the container.
        if (!_cloudConnectionService.IsProjectValid(fileSystemUI.FileSystemProvider.Project) ||
            !(fileSystemUI.AlternativeDataProvider is IAmazonFileSystemContainer))
        {
            contextMenuServiceProvider = null;
            return false;
        }

        // Examine the current provider in a thread-safe fashion.
        lock (this)
        {
            contextMenuServiceProvider = _provider;
        }

        // Check whether we can reuse the provider.
        if (contextMenuServiceProvider == null)
        {
            // Create the provider.
            var result = new FileSystemContextMenuProvider2();
            _compositionService.SatisfyImportsOnce(result);
            contextMenuServiceProvider = result;

            // Store the provider in a thread-safe fashion.
            // Multiple threads can do it at once, but the result is always the same.
            lock (this)
            {
                _provider = contextMenuServiceProvider;
            }
        }

        // Bind the provider to the asking UI.
        ((FileSystemContextMenuProvider2)contextMenuServiceProvider).FileSystemUI(fileSystemUI);

        // Done.
        return true;
    }

    public int Priority => 0;

    #endregion
}

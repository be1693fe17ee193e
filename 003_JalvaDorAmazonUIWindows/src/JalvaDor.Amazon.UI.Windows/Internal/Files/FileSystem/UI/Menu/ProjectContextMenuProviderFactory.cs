using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using JalvaDor.Amazon.Contracts.Connection;


/// <summary>
/// An implementation of the <see cref="IFileSystemContextMenuServiceProviderFactory"/>
/// interface providing the project-bound context menu for Amazon.
/// </summary>
[Export(typeof(IFileSystemContextMenuServiceProviderFactory))]
internal sealed class ProjectContextMenuProviderFactory : IFileSystemContextMenuServiceProviderFactory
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
        // Only Amazon projects are supported.
        var project = fileSystemUI.FileSystemProvider.Project;
        if (!_cloudConnectionService.IsProjectValid(project))
        {
            contextMenuServiceProvider = null;
            return false;
        }

        // Read the cached provider under the lock.
        lock (this)
        {
            contextMenuServiceProvider = _provider;
        }

        // Create a provider when none is cached yet.
        if (contextMenuServiceProvider == null)
        {
            var menuProvider = new FileSystemContextMenuProvider();
            _compositionService.SatisfyImportsOnce(menuProvider);
            contextMenuServiceProvider = menuProvider;

            // Cache it under the lock.
            lock (this)
            {
                _provider = contextMenuServiceProvider;
            }
        }

        // Bind the provider to the asking UI's project.
        ((FileSystemContextMenuProvider)contextMenuServiceProvider).SetProject(project);

        // Done.
        return true;
    }

    public int Priority => 10;

    #endregion
}

using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Support;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.Connection;

/// <summary>
/// Provides Google Cloud file system support providers.
/// </summary>
[Export(typeof(IFileSystemUISupportProviderFactory))]
internal sealed class FileSystemUiSupportProviderFactory : IFileSystemUISupportProviderFactory
{
    [Import]
    private IComponentCompositionService compositionService;

    [Import]
    private IGoogleConnectionService connectionService;

    /// <summary>
    /// Tries to get the support provider.
    /// </summary>
    /// <param name="project">
    /// A project.
    /// </param>
    /// <param name="provider">
    /// A provider.
    /// </param>
    /// <returns>
    /// True if the provider is found, false otherwise.
    /// </returns>
    public bool TryGetProvider(IProject project, out IFileSystemUISupportProvider provider)
    {
        if (!connectionService.IsProjectValid(project))
        {
            provider = null;
            return false;
        }

        provider = new FileSystemUiSupport();
        compositionService.SatisfyImportsOnce(provider);

        return true;
    }
}

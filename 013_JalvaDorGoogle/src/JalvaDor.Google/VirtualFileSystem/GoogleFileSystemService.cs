/*
 * Exported through MEF as IGoogleFileSystemService, it builds a Google file-system provider for a
 * project and returns it for both the provider and the context-info interfaces.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.Connection;
using JalvaDor.Google.Contracts.FileSystem;
using System;
using System.ComponentModel.Composition;

[Export(typeof(IGoogleFileSystemService))]
internal sealed class GoogleFileSystemService : IGoogleFileSystemService
{
    /// <summary>
    /// Both imports are filled by the MEF container when this export is created.
    /// </summary>
    [Import]
    private IComponentCompositionService CompositionService { get; set; }

    [Import]
    private IGoogleConnectionService ConnectionService { get; set; }

    #region IGoogleFileSystemService

    public IGoogleFileSystemProvider GetProvider(IProject project)
    {
        return GetProviderCore(project);
    }

    public IFileSystemContextInfoProvider GetContextInfoProvider(IProject project)
    {
        return GetProviderCore(project);
    }

    #endregion

    #region Utility

    /// <summary>
    /// Each call builds a fresh provider rather than reusing one. An invalid project throws
    /// ArgumentException before anything is built, and imports are satisfied before Initialize
    /// runs.
    /// </summary>
    GoogleFileSystemProvider GetProviderCore(IProject project)
    {
        if (!ConnectionService.IsProjectValid(project))
            throw new ArgumentException("Project is not valid.");

        var provider = new GoogleFileSystemProvider();
        CompositionService.SatisfyImportsOnce(provider);

        provider.Initialize(new GoogleFileSystemProviderConfiguration
        {
            Project = project
        });

        return provider;
    }

    #endregion
}

/*
 * Builds FTP file system providers for a project and returns them either as the provider interface
 * or as a context info provider. Each call checks the project with the connection service and
 * creates a new provider. It injects the provider's imports through the composition service, then
 * fills connection data from the project and passes the data and the project to the provider as
 * one configuration.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Projects;
using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Ftp.Contracts.FileSystem;

[Export(typeof(IFtpFileSystemService))]
internal sealed class FtpFileSystemService : IFtpFileSystemService
{
    [Import]
    private IComponentCompositionService m_compositionService = null;

    [Import]
    private IFtpConnectionService m_ftpConnectionService = null;

    public IFtpFileSystemProvider GetProvider(IProject project)
    {
        return GetProviderInternal(project);
    }

    public IFileSystemContextInfoProvider GetContextInfoProvider(IProject project)
    {
        return GetProviderInternal(project);
    }

    /// <summary>
    /// Both public getters go through this path, so each call returns a new provider and none is
    /// cached. A project the connection service rejects raises ArgumentException before anything is
    /// built.
    /// </summary>
    private FtpFileSystemProvider GetProviderInternal(IProject project)
    {
        if (!m_ftpConnectionService.IsProjectValid(project))
            throw new ArgumentException(nameof(project));

        var provider = new FtpFileSystemProvider();
        m_compositionService.SatisfyImportsOnce(provider);

        FtpConnectionData connectionData = new FtpConnectionData();
        connectionData.FillFields(project);

        FtpFileSystemProviderConfiguration configuration = new FtpFileSystemProviderConfiguration()
        {
            ConnectionData = connectionData,
            Project = project,
        };

        provider.SetConfiguration(configuration);
        return provider;
    }
}

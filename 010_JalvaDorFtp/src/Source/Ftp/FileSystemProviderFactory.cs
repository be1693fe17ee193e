/*
 * Supplies file system providers for projects, and is exported under two factory contracts so that
 * one instance serves both. Lookups go through the inherited TryGetProvider of the base class.
 * CreateProvider accepts only projects that the connection service validates, and the file system
 * service supplies their provider.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Ftp.Contracts.FileSystem;
using JalvaDor.Ftp.Contracts.Support;

[Export(typeof(IFileSystemProviderFactory))]
[Export(typeof(IFileSystemContextInfoProviderFactory))]
internal sealed class FileSystemProviderFactory : ProviderCache<IFileSystemProvider>, IFileSystemProviderFactory, IFileSystemContextInfoProviderFactory
{
    /// <summary>
    /// Both services start as null and are filled in by MEF composition, so CreateProvider would
    /// throw if it were used before composition.
    /// </summary>
    [Import]
    private IFtpFileSystemService _fileSystemService = null;

    [Import]
    private IFtpConnectionService _connectionService = null;

    /// <summary>
    /// The cast is a hard cast, so a found provider that lacks the context info interface throws;
    /// the method returns true only when a non-null provider results.
    /// </summary>
    public bool TryGetProvider(IProject project, string CloudTypeID, out IFileSystemContextInfoProvider provider)
    {
        provider = null;

        IFileSystemProvider p;
        if (base.TryGetProvider(project, CloudTypeID, out p))
            provider = (IFileSystemContextInfoProvider)p;

        return provider != null;
    }

    protected override IFileSystemProvider CreateProvider(IProject project, string CloudTypeID)
    {
        if (_connectionService.IsProjectValid(project))
            return _fileSystemService.GetProvider(project);

        return null;
    }

    /// <summary>
    /// The base result goes back unchanged. CloudTypeID is passed along, although CreateProvider
    /// ignores it.
    /// </summary>
    bool IFileSystemProviderFactory.TryGetProvider(
        IProject project, string CloudTypeID, out IFileSystemProvider provider)
    {
        return base.TryGetProvider(project, CloudTypeID, out provider);
    }
}

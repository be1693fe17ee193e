/*
 * Creates and caches Azure file system providers and serves them under two exported contracts.
 * Both TryGetProvider paths go through the ProviderCache base. The context-info variant casts the
 * cached provider to IFileSystemContextInfoProvider. CreateProvider picks the blob or share
 * provider by comparing the service name with two looked-up names, and only does so for valid
 * projects.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

[Export(typeof(IFileSystemContextInfoProviderFactory))]
[Export(typeof(IFileSystemProviderFactory))]
internal sealed class FileSystemProviderFactory : ProviderCache<IFileSystemProvider>, IFileSystemProviderFactory, IFileSystemContextInfoProviderFactory
{
    #region IFileSystemContextInfoProviderFactory

    /// <inheritdoc />
    public bool TryGetProvider(IProject? project, string? serviceName, out IFileSystemContextInfoProvider? provider)
    {
        provider = null;
        // The cast requires every provider that CreateProvider returns to also implement
        // IFileSystemContextInfoProvider; otherwise it throws InvalidCastException.
        if (base.TryGetProvider(project, serviceName, out IFileSystemProvider? fileSystemProvider))
            provider = (IFileSystemContextInfoProvider)fileSystemProvider!;

        // Success is reported from the cast result rather than from the base call's return value.
        return provider != null;
    }

    #endregion

    #region Imports

    [Import]
    private IAzureFileSystemService m_FileSystemService = default!;
    [Import]
    private IAzureConnectionService m_ConnectionService = default!;

    #endregion

    /// <inheritdoc />
    protected override IFileSystemProvider? CreateProvider(IProject? project, string? serviceName)
    {
        // For an invalid project, null is returned for every service name. For a valid project, a
        // service name that matches neither looked-up name also yields null.
        if (m_ConnectionService.IsProjectValid(project))
        {
            if (serviceName == StringLookup.GetString(988785809))
                return m_FileSystemService.GetBlobsProvider(project!);
            if (serviceName == StringLookup.GetString(988786369))
                return m_FileSystemService.GetSharesProvider(project!);
        }

        return null;
    }
    #region IFileSystemProviderFactory

    /// <inheritdoc />
    bool IFileSystemProviderFactory.TryGetProvider(IProject? project, string? serviceName, out IFileSystemProvider? provider) =>
        base.TryGetProvider(project, serviceName, out provider);

    #endregion
}

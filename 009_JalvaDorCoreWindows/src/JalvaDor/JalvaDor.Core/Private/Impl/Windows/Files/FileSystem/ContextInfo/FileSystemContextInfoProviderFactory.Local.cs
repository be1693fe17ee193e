/*
 * Serves the local file system provider under both factory contracts and relies on ProviderCache
 * to cache it per project, provider ID and ETag. CreateProvider returns null for projects the
 * local service rejects, which makes both TryGetProvider methods return false.
 */
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;

[Export( typeof( IFileSystemContextInfoProviderFactory ) )]
[Export( typeof( IFileSystemProviderFactory ) )]
sealed class FileSystemProviderFactory :
ProviderCache<IFileSystemProvider>,
IFileSystemProviderFactory,
IFileSystemContextInfoProviderFactory {

  [Import]
  ILocalFileSystemService mLocalFileSystemService;


  /// <summary>
  /// Casts the cached file system provider to the context info interface. The explicit
  /// IFileSystemProviderFactory method at the end returns the provider without the cast.
  /// </summary>
  public bool TryGetProvider( IProject project, string providerID, out IFileSystemContextInfoProvider provider ) {
    provider = null;

    IFileSystemProvider localFileSystemProvider;
    if ( base.TryGetProvider( project, providerID, out localFileSystemProvider ) )
      provider = (IFileSystemContextInfoProvider)localFileSystemProvider;

    return provider != null;
  }

  protected override IFileSystemProvider CreateProvider( IProject project, string providerID ) {
    if ( !mLocalFileSystemService.IsProjectValid( project ) )
      return null;

    // The providerID argument is not used, so every valid project gets whatever GetProvider
    // returns.
    return mLocalFileSystemService.GetProvider();
  }

  bool IFileSystemProviderFactory.TryGetProvider( IProject project, string providerID, out IFileSystemProvider provider ) {
    return base.TryGetProvider( project, providerID, out provider );
  }

} //FileSystemProviderFactory

/*
 * Hands out file-system providers for Google-backed projects and is exported through MEF under
 * both the plain and the context-info factory contracts. Both TryGetProvider entry points go
 * through the ProviderCache base lookup. CreateProvider overrides that base's construction hook
 * and refuses projects the connection service does not accept.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.Connection;
using JalvaDor.Google.Contracts.FileSystem;

[Export(typeof(IFileSystemProviderFactory))]
[Export(typeof(IFileSystemContextInfoProviderFactory))]
internal sealed class FileSystemProviderFactory :
  ProviderCache<IFileSystemProvider>,
  IFileSystemProviderFactory,
  IFileSystemContextInfoProviderFactory
{
  [Import]
  private IGoogleFileSystemService _googleFileSystemService;

  [Import]
  private IGoogleConnectionService _connectionService;

  public FileSystemProviderFactory()
  { }

  public bool TryGetProvider(IProject project, string serviceName, out IFileSystemContextInfoProvider serviceContext)
  {
    serviceContext = null;

    {
      IFileSystemProvider provider;
      // The explicit cast throws if the provider does not also implement
      // IFileSystemContextInfoProvider, and a failed base lookup leaves serviceContext null.
      if (base.TryGetProvider(project, serviceName, out provider))
        serviceContext = (IFileSystemContextInfoProvider)provider;
    }

    return serviceContext != null;
  }

  protected override IFileSystemProvider CreateProvider(IProject project, string serviceName)
  {
    // An invalid project yields null, so no Google provider is requested for it.
    if (!_connectionService.IsProjectValid(project))
      return null;

    return _googleFileSystemService.GetProvider(project);
  }

  bool IFileSystemProviderFactory.TryGetProvider(IProject project, string serviceName, out IFileSystemProvider serviceContext)
  {
    return base.TryGetProvider(project, serviceName, out serviceContext);
  }
}

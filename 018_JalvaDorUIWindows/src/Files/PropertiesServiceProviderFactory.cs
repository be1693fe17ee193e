/*
 * Hands out one shared properties provider, created and composed on first use, but only for
 * projects that the local file system service accepts as valid. Any other project gets no
 * provider. The two imports are filled by composition after construction, so they must be set
 * before TryGetProvider is called.
 */
using System.ComponentModel.Composition;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Projects;

namespace App.Shell
{
  [Export(typeof(IFileSystemPropertiesServiceProviderFactory))]
  internal sealed class FileSystemPropertiesServiceProviderFactory : IFileSystemPropertiesServiceProviderFactory
  {
    [Import]
    private IComponentCompositionService _componentCompositionService;

    private IFileSystemPropertiesServiceProvider _sharedProvider;

    [Import]
    private ILocalFileSystemService _localFileSystemService;

    public FileSystemPropertiesServiceProviderFactory(

      )
    {
    }

    public bool TryGetProvider(IProject candidateProject, string normalizedEffectivePath, out IFileSystemPropertiesServiceProvider effectiveProvider)
    {
      // An invalid project returns false with a null provider, so callers must check the result
      // before using the out value.
      if (!this._localFileSystemService.IsProjectValid(candidateProject))
      {
        effectiveProvider = (IFileSystemPropertiesServiceProvider) null;
        return false;
      }
      // The cached provider is read under a lock on this instance, and the write below takes the
      // same lock.
      lock (this)
        effectiveProvider = this._sharedProvider;
      if (effectiveProvider == null)
      {
        effectiveProvider = (IFileSystemPropertiesServiceProvider) new FileSystemPropertiesProvider();
        // The new provider has its imports satisfied before it is cached, so the shared instance
        // is fully composed before it is stored for later calls.
        this._componentCompositionService.SatisfyImportsOnce((object) effectiveProvider);
        lock (this)
          this._sharedProvider = effectiveProvider;
      }
      return true;
    }
  }
}

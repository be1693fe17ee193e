/*
 * Exported service that gives out Azure blob and share file-system providers for a project. Every
 * call first validates the project with the connection service and creates a new provider. It
 * satisfies the provider's imports and sets a configuration holding the project. The context-info
 * methods return the same provider types under a different interface, so each call yields a
 * separate instance and nothing is cached.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;

[Export(typeof(IAzureFileSystemService))]
sealed class AzureFileSystemService :
  IAzureFileSystemService
{
  [Import]
  private IComponentCompositionService ComponentComposer { get; set; }

  [Import]
  private IAzureConnectionService AzureConnectionService { get; set; }

  public AzureFileSystemService() {
  }

  /// <summary>
  /// Throws ArgumentException before any provider is created when the connection service rejects
  /// the project.
  /// </summary>
  private void EnsureProjectSupport(IProject project) {
    if (!this.AzureConnectionService.IsProjectValid(project))
      throw new ArgumentException(StringLookup.GetString(988785365));
  }

  private AzureBlobFileSystemProvider GetBlobsProviderImpl(IProject project) {
    // check if project is valid
    this.EnsureProjectSupport(project);

    // create provider
    var p = new AzureBlobFileSystemProvider();
    // Imports are satisfied before SetConfiguration, so the provider already has its dependencies
    // when it receives the project.
    this.ComponentComposer.SatisfyImportsOnce(p);

    p.SetConfiguration(new AzureFileSystemProviderConfiguration {
      Project = project
    });

    return p;
  }

  public IAzureBlobFileSystemProvider GetBlobsProvider(IProject project) {
    return this.GetBlobsProviderImpl(project);
  }

  /// <summary>
  /// Yields a new blob provider seen as a context-info provider, not the instance returned by
  /// GetBlobsProvider.
  /// </summary>
  public IFileSystemContextInfoProvider GetBlobsContextInfoProvider(IProject project) {
    return this.GetBlobsProviderImpl(project);
  }

  private AzureShareFileSystemProvider GetSharesProviderImpl(IProject project) {
    // check if project is valid
    this.EnsureProjectSupport(project);

    // create provider
    var p = new AzureShareFileSystemProvider();
    this.ComponentComposer.SatisfyImportsOnce(p);

    p.SetConfiguration(new AzureFileSystemProviderConfiguration {
      Project = project
    });

    return p;
  }

  public IAzureShareFileSystemProvider GetSharesProvider(IProject project) {
    return this.GetSharesProviderImpl(project);
  }

  public IFileSystemContextInfoProvider GetSharesContextInfoProvider(IProject project) {
    // Like GetSharesProvider, this builds a fresh, separately composed share provider for each
    // call.
    return this.GetSharesProviderImpl(project);
  }
}

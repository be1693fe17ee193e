/*
 * Exported factory that hands out deletion file-list builders, but only for projects the Azure
 * connection service accepts. TryGetBuilder creates a listing state object and composes its
 * imports. It then wraps that object's async listing in a builder, composes the builder and sets
 * its parameters.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Projects;
using JalvaDor.Azure.Contracts.Connection;

[Export(typeof(IDeletionFileListBuilderFactory))]
sealed class DeletionFileListBuilderFactory :
  IDeletionFileListBuilderFactory
{
  [Import]
  private IComponentCompositionService ComponentComposer { get; set; }

  [Import]
  private IAzureConnectionService AzureConnectionService { get; set; }

  public DeletionFileListBuilderFactory() {
  }

  public bool TryGetBuilder(DeletionFileListBuilderParameters parameters, out IDeletionFileListBuilder builder) {
    // The out value is defined as null on every false return.
    builder = null;

    if (!AreParametersSupported(parameters))
      return false;

    var lister = new DeletionFileListState();
    this.ComponentComposer.SatisfyImportsOnce(lister);
    // The lambda captures lister and parameters, so listing runs only when the builder invokes it,
    // and null is passed as the second argument.
    builder = new AsyncDeletionFileListBuilder(ct => lister.GetFileListAsync(parameters, null, ct));
    this.ComponentComposer.SatisfyImportsOnce(builder);
    builder.Parameters = parameters;
    return true;
  }

  public bool AreParametersSupported(DeletionFileListBuilderParameters parameters) {
    // A null argument yields false rather than an exception.
    if (parameters == null)
      return false;

    return this.AzureConnectionService.IsProjectValid(parameters.Project);
  }
}

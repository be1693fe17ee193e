/*
 * Offers a builder for bulk moves that stay on the local file system. AreParametersSupported
 * accepts only move requests whose source and target projects the local file system service
 * accepts, and whose base containers resolve to paths with the same root. When that check passes,
 * TryGetBuilder creates a BulkCopyOrMovePreparationAgent, fills its imports through the
 * composition service and hands it the parameters.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;

[Export( typeof( IUniformCopyOrMoveFileListBuilderFactory ) )]
sealed class UniformCopyOrMoveFileListBuilderFactory : IUniformCopyOrMoveFileListBuilderFactory {

  [Import]
  IComponentCompositionService mCompositionService;

  [Import]
  ILocalFileSystemService mLocalFileSystemService;

  public int Priority => 0;

  public bool TryGetBuilder( UniformBulkCopyOrMoveParameters parameters, out IUniformCopyOrMoveFileListBuilder builder ) {
    builder = null;

    if ( !AreParametersSupported( parameters ) )
      return false;

    var uniformCopyOrMoveFileListBuilder = new BulkCopyOrMovePreparationAgent();
    // Imports are filled before Parameters is set, and only then is the agent returned to the
    // caller.
    mCompositionService.SatisfyImportsOnce( uniformCopyOrMoveFileListBuilder );
    uniformCopyOrMoveFileListBuilder.Parameters = parameters;

    builder = uniformCopyOrMoveFileListBuilder;
    return true;
  }

  public bool AreParametersSupported( UniformBulkCopyOrMoveParameters parameters ) {
    // Null parameters and every operation type other than Move are refused here.
    if ( parameters == null || parameters.OperationType != UniformBulkOperationType.Move )
      return false;

    if ( !mLocalFileSystemService.IsProjectValid( parameters.SourceProject ) ||
      !mLocalFileSystemService.IsProjectValid( parameters.TargetProject ) )
      return false;

    var localFileSystemProvider = (IFileSystemProvider)mLocalFileSystemService.GetProvider();

    // Both base container IDs are resolved through the local provider, asking only for the Path
    // property.
    string sourcePath = localFileSystemProvider.GetNodeByID( parameters.SourceBaseContainerNodeID, FileSystemNodeProperties.Path ).Path;
    string targetPath = localFileSystemProvider.GetNodeByID( parameters.TargetBaseContainerNodeID, FileSystemNodeProperties.Path ).Path;

    // For example, C:\a and C:\b share the root C:\ and pass, while C:\a and D:\b are refused.
    if ( System.IO.Path.GetPathRoot( sourcePath ) != System.IO.Path.GetPathRoot( targetPath ) )
      return false;

    return true;
  }

} //UniformCopyOrMoveFileListBuilderFactory

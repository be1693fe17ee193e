/*
 * Handles uniform copy operations that touch an Azure project by tagging the caller's parameters
 * with Azure annotations and handing back the default builder from the bulk-operations service.
 * Moves are never accepted, and a valid source project or a valid target project is enough.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;

[Export( typeof( IUniformCopyOrMoveFileListBuilderFactory ) )]
sealed class UniformCopyOrMoveFileListBuilderFactory : IUniformCopyOrMoveFileListBuilderFactory
{
    /// <summary>
    /// Lazy, so the bulk-operations service is resolved only when a builder is actually requested.
    /// </summary>
    [Import]
    private Lazy<IFileBulkOperationsService> _FileBulkOperationsService;
    [Import]
    private IAzureConnectionService _AzureConnectionService;

    public int Priority => 10;

    public bool TryGetBuilder( UniformBulkCopyOrMoveParameters parameters, out IUniformCopyOrMoveFileListBuilder builder )
    {
        builder = null;

        if ( !AreParametersSupported( parameters ) )
            return false;

        // These annotations change the caller's parameters object before the default builder is
        // made from it; the block size is 20L * 1024 = 20480.
        parameters.Annotations[ "AzureOptions" ] = null;
        parameters.Annotations[ nameof( FileBulkOperationParameters.BlockSize ) ] = 20L * 1024;

        builder = _FileBulkOperationsService.Value.GetDefaultUniformCopyOrMoveFileListBuilder( parameters );
        return true;
    }

    public bool AreParametersSupported( UniformBulkCopyOrMoveParameters parameters )
    {
        if ( parameters == null || parameters.OperationType != UniformBulkOperationType.Copy )
            return false;

        return _AzureConnectionService.IsProjectValid( parameters.SourceProject ) || _AzureConnectionService.IsProjectValid( parameters.TargetProject );
    }
}

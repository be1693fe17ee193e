using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Google.Contracts;
using JalvaDor.Google.Contracts.FileSystem;

/// <summary>
/// Builds the parameters for a bulk rename in a Google project. It writes two annotations onto the
/// request, then runs the default rename list builder and passes its confirmation prompts to the
/// caller's handler. When the source node is a bucket, the first operation item marked as a lease
/// period marker gets the bucket's location, storage class, ACL and default object ACL. That lets
/// later steps recreate those settings. If no item is marked, or the source is not a bucket, the
/// builder's result is returned as is.
/// </summary>
internal sealed class BulkRenameService
{
    #region Instance Methods

    public async Task<FileBulkOperationParameters> BuildRenameParametersAsync(RenameFileListBuilderParameters parameters, Action<RenameFileListBuilderConfirmationEventArgs> confirmationHandler, CancellationToken cancellationToken)
    {
        #region Get Bucket Filler Parameters

        // These annotations are written before the list builder is created, so the builder
        // receives them with the parameters.
        parameters.Annotations[GoogleStorageProperty.FileOperationExtendedStorageClassName] = null;
        parameters.Annotations[GoogleStorageProperty.FileOperationExtendedStorageClassLeasePeriodInDays] = 11;

        #endregion

        #region Build Rename List

        var agent = this._fileBulkOperationsService.Value.GetDefaultRenameFileListBuilder(parameters);

        // Each confirmation event goes straight to confirmationHandler, which must not be null.
        agent.ConfirmationRequired +=
            (sender, e) => confirmationHandler(e);

        var result = await ((IFileBulkOperationPreparationAgent)agent).RunBulkOperationAgentAsync(cancellationToken);

        #endregion

        var googleFileSystemProvider = this._googleFileSystemService.Value.GetProvider(parameters.Project);

        if (googleFileSystemProvider.IsBucketID(parameters.SourceFileNodeID))
        {
            #region Capture Bucket Properties

            var fileOperation = result.OperationItems.FirstOrDefault(item => item.IsBucketLeasePeriodMarker());

            if (fileOperation != null)
            {
                var bucket = googleFileSystemProvider.GetBucketReference(parameters.SourceFileNodeID);

                // The four bucket reads are awaited one after another. The first failure ends the
                // method, and any later annotations stay unset.
                fileOperation.Annotations[GoogleStorageProperty.FileOperationBucketLocation] = await bucket.GetLocationAsync(cancellationToken).ConfigureAwait(false);
                fileOperation.Annotations[GoogleStorageProperty.FileOperationBucketStorageClass] = await bucket.GetStorageClassAsync(cancellationToken).ConfigureAwait(false);

                fileOperation.Annotations[GoogleStorageProperty.FileOperationBucketAcl] = await bucket.GetAclAsync(cancellationToken).ConfigureAwait(false);
                fileOperation.Annotations[GoogleStorageProperty.FileOperationBucketDefaultObjectAcl] = await bucket.GetDefaultAclAsync(cancellationToken).ConfigureAwait(false);
            }

            #endregion
        }

        return result;
    }

    #endregion
    
    #region Instance Fields

    [Import]
    private Lazy<IFileBulkOperationsService> _fileBulkOperationsService;
    
    [Import]
    private Lazy<IGoogleFileSystemService> _googleFileSystemService;

    #endregion
}

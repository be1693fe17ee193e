/*
 * Returns UI objects, typed as object, for bulk work: a view for either a single agent or a
 * controller, editors for rename, uniform copy or move and directory creation parameters, and a
 * pending view for a directory creation controller.
 */
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;

namespace JalvaDor.Contracts.Files.BulkOperations.UI
{
    public interface IFileBulkOperationsUIService
    {
        object GetBulkOperationUI(IFileBulkOperationAgent agent);
        object GetBulkOperationUI(IFileBulkOperationController controller);

        object GetRenameUI(RenameFileListBuilderParameters parameters);
        object GetUniformBulkCopyOrMoveUI(UniformBulkCopyOrMoveParameters parameters);
        object GetDirectoryCreationUI(DirectoryCreationParameters parameters);

        object GetDirectoryCreationPendingUI(IFileBulkOperationController controller);
    }
}

/*
 * UI contract whose methods all return views typed as object. Setup views are built from
 * parameters, list-building views from a builder, and progress views from a running bulk agent.
 * Directory creation has all three kinds: setup, list building and a pending view.
 */
namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IFileBulkOperationsUiService
    {
        object GetBulkOperationUi(IFileBulkOperationAgent agent);

        object GetRenameUi(RenameFileListBuilderParameters parameters);

        object GetUniformBulkCopyOrMoveUi(UniformBulkCopyOrMoveParameters parameters);
        object GetUniformCopyOrMoveFileListBuildingUi(IUniformCopyOrMoveFileListBuilder builder);

        object GetDeletionFileListBuildingUi(IDeletionFileListBuilder builder);

        object GetRenameFileListBuildingUi(IRenameFileListBuilder builder);

        object GetDirectoryCreationUi(DirectoryCreationParameters parameters);
        object GetDirectoryCreationFileListBuildingUi(IDirectoryCreationFileListBuilder builder);
        object GetDirectoryCreationPendingUi(IFileBulkOperationAgent agent);
    }
}

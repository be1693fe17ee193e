/*
 * Hands out the pieces of bulk file work: an agent for fixed parameters, a controller built around
 * a preparation agent, and file list builders for deletion, rename, uniform copy or move and
 * directory creation. Rename and uniform copy or move each have a second default getter beside the
 * regular one.
 */
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;

namespace JalvaDor.Contracts.Files.BulkOperations
{
	public interface IFileBulkOperationsService
    {
        IFileBulkOperationAgent GetBulkOperationAgent(FileBulkOperationParameters parameters);
        IFileBulkOperationController GetBulkOperationController(IFileBulkOperationPreparationAgent agent);

        IDeletionFileListBuilder GetDeletionFileListBuilder(DeletionFileListBuilderParameters parameters);
        IRenameFileListBuilder GetRenameFileListBuilder(RenameFileListBuilderParameters parameters);
        IRenameFileListBuilder GetDefaultRenameFileListBuilder(RenameFileListBuilderParameters parameters);
        IUniformCopyOrMoveFileListBuilder GetUniformCopyOrMoveFileListBuilder(UniformBulkCopyOrMoveParameters parameters);
        IUniformCopyOrMoveFileListBuilder GetDefaultUniformCopyOrMoveFileListBuilder(UniformBulkCopyOrMoveParameters parameters);
        IDirectoryCreationFileListBuilder GetDirectoryCreationFileListBuilder(DirectoryCreationParameters parameters);

        /// <summary>
        /// Returns the same builder interface, so the parameter-validating wrapper can stand
        /// wherever the original builder was expected.
        /// </summary>
        IUniformCopyOrMoveFileListBuilder CreateParametersValidationWrapperForUniformCopyOrMoveFileListBuilder(IUniformCopyOrMoveFileListBuilder builder);
    }
}

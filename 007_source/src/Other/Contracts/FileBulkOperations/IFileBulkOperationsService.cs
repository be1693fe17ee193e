/*
 * Central bulk operation contract: one method returns the agent that runs a bulk operation, and
 * the others return builders that prepare file lists for deletion, renaming, uniform copy or move,
 * and directory creation. Renaming and uniform copy or move each have a plain and a Default
 * variant that take the same parameter type, so a caller can ask for either builder from one set
 * of parameters.
 */
using JalvaDor.Contracts.FileSystem;
using JalvaDor.Contracts.Files;

namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IFileBulkOperationsService
    {
        IFileBulkOperationAgent GetBulkOperationAgent(FileBulkOperationParameters parameters);

        IDeletionFileListBuilder GetDeletionFileListBuilder(DeletionFileListBuilderParameters parameters);

        IRenameFileListBuilder GetRenameFileListBuilder(RenameFileListBuilderParameters parameters);
        IRenameFileListBuilder GetDefaultRenameFileListBuilder(RenameFileListBuilderParameters parameters);

        IUniformCopyOrMoveFileListBuilder GetUniformCopyOrMoveFileListBuilder(UniformBulkCopyOrMoveParameters parameters);
        IUniformCopyOrMoveFileListBuilder GetDefaultUniformCopyOrMoveFileListBuilder(UniformBulkCopyOrMoveParameters parameters);

        IDirectoryCreationFileListBuilder GetDirectoryCreationFileListBuilder(DirectoryCreationParameters parameters);
    }
}

/*
 * Contract that returns a default file operation agent for the given operation parameters.
 */
namespace JalvaDor.Contracts.FileOperations
{
    public interface IDefaultFileMoveOperationsService
    {
        IFileOperationAgent GetDefaultFileOperationAgent(FileOperationParameters parameters);
    }
}

/*
 * Contract that resolves a file operation agent for the given operation parameters.
 */
namespace JalvaDor.Contracts.FileOperations
{
    public interface IFileOperationsService
    {
        IFileOperationAgent GetFileOperationAgent(FileOperationParameters parameters);
    }
}

/*
 * Returns an operation agent for given parameters, or a default agent for a move.
 */
namespace JalvaDor.Contracts.Files.Operations
{
    public interface IFileOperationsService
	{
		IFileOperationAgent GetFileOperationAgent(FileOperationParameters parameters);
		IFileOperationAgent GetDefaultMoveFileOperationAgent(FileOperationParameters parameters);
	}
}

/*
 * Factory contract that pairs an integer Priority with a Try-pattern creator, whose bool tells
 * whether an agent came back for the parameters, and a separate check of whether the parameters
 * are supported.
 */
namespace JalvaDor.Contracts.FileOperations
{
    public interface IFileOperationAgentFactory
    {
        int Priority { get; }

        bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent);
        bool AreParametersSupported(FileOperationParameters parameters);
    }
}

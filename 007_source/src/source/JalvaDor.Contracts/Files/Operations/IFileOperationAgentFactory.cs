/*
 * Checks parameter support, tries to get an operation agent and exposes an integer Priority.
 */
namespace JalvaDor.Contracts.Files.Operations
{
    public interface IFileOperationAgentFactory
    {
        bool AreParametersSupported(FileOperationParameters parameters);
		bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent);
        int Priority { get; }
	}
}

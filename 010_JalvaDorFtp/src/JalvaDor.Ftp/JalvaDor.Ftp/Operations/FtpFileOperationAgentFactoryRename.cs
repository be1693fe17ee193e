/*
 * Supplies the agent for create-directory operations on FTP projects. A request qualifies only
 * when its operation type is CreateDirectory and the connection service accepts the source
 * location's project. A qualifying request gets a new CreateDirectoryOperationAgent with its
 * imports injected and the parameters attached.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Ftp.Contracts.Connection;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class FtpFileOperationAgentFactory : IFileOperationAgentFactory
{
    public int Priority => 0;

    [Import]
    private IComponentCompositionService m_cs = null;

    [Import]
    private IFtpConnectionService m_connectionService = null;

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent fileOperationAgent)
    {
        fileOperationAgent = null;

        if (!AreParametersSupported(parameters))
            return false;

        fileOperationAgent = new CreateDirectoryOperationAgent();
        m_cs.SatisfyImportsOnce(fileOperationAgent);

        fileOperationAgent.Parameters = parameters;
        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        // Null parameters and other operation types are declined before the project check, so the
        // source location is read only for create-directory requests.
        if (parameters == null || parameters.OperationType != FileOperationType.CreateDirectory)
            return false;

        return m_connectionService.IsProjectValid(parameters.SourceLocation.Project);
    }
}

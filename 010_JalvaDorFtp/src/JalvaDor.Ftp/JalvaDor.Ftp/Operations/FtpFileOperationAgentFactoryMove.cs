/*
 * Supplies the agent that carries out a move when FTP projects are involved. If the connection
 * service accepts both the source and target projects, the move gets a dedicated move agent with
 * its imports injected. If it accepts only one side, the general file operations service's default
 * move agent handles it, and any other move is declined.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Ftp.Contracts.Connection;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class MoveFileOperationAgentFactory : IFileOperationAgentFactory
{
    public int Priority => 0;

    [Import]
    private IComponentCompositionService m_cs = null;

    [Import]
    private Lazy<IFileOperationsService> m_fileOperationsService = null;

    [Import]
    private IFtpConnectionService m_connectionService = null;

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent fileOperationAgent)
    {
        fileOperationAgent = null;

        if (!AreParametersSupported(parameters))
            return false;

        bool isSourceValid = m_connectionService.IsProjectValid(parameters.SourceLocation.Project);
        bool isTargetValid = m_connectionService.IsProjectValid(parameters.TargetLocation.Project);

        if (isSourceValid && isTargetValid)
        {
            fileOperationAgent = new MoveOperationAgent();
            m_cs.SatisfyImportsOnce(fileOperationAgent);

            fileOperationAgent.Parameters = parameters;
            return true;
        }

        // This is reached only when exactly one side is accepted, because the case where both are
        // accepted has already returned.
        if (isSourceValid || isTargetValid)
        {
            fileOperationAgent = m_fileOperationsService.Value.GetDefaultMoveFileOperationAgent(parameters);
            return true;
        }

        return false;
    }

    public bool AreParametersSupported(FileOperationParameters parameters) => parameters != null && parameters.OperationType == FileOperationType.Move;
}

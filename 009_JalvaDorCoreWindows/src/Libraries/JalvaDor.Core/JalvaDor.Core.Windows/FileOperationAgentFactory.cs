/*
 * Chooses the agent for moving a file between local file-system projects. Only move operations
 * whose source and target projects are both valid for the local file system are accepted.
 * TryGetFileOperationAgent resolves both paths through the local provider and compares their path
 * roots. When the roots match, it builds and composes a FileMoveOperation. Otherwise it hands off
 * to the default move agent from the file operations service.
 */
using System;
using System.ComponentModel.Composition;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using System.IO;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class FileOperationAgentFactory : IFileOperationAgentFactory
{
    [Import]
    private IComponentCompositionService compositionService;

    /// <summary>
    /// Lazy defers resolving this service until a move across different roots actually needs it.
    /// </summary>
    [Import]
    private Lazy<IFileOperationsService> fileOperationsService;

    [Import]
    private ILocalFileSystemService localFileSystemService;

    public FileOperationAgentFactory()
       : base()
    {
    }

    public int Priority => 0;

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
    {
        // The agent is set to null first, so callers see null whenever false is returned.
        agent = null;

        if (!AreParametersSupported(parameters))
            return false;

        IFileSystemProvider provider;
        FileSystemNodeProperties properties;
        string sourcePath;
        string targetPath;

        provider = (IFileSystemProvider)localFileSystemService.GetProvider();
        properties = FileSystemNodeProperties.Path;
        sourcePath = provider.GetNodeByID(parameters.SourceLocation.FileSystemNodeID, properties).Path;
        targetPath = provider.GetNodeByID(parameters.TargetLocation.FileSystemNodeID, properties).Path;

        // Path.GetPathRoot of C:\a\x.txt and C:\b\y.txt are both C:\, which selects
        // FileMoveOperation; C:\ and D:\ differ and fall to the default agent.
        if (Path.GetPathRoot(sourcePath) == Path.GetPathRoot(targetPath))
        {
            agent = new FileMoveOperation();
            // Imports are satisfied before Parameters is assigned, so the new operation has its
            // services when it receives its parameters.
            compositionService.SatisfyImportsOnce(agent);
            agent.Parameters = parameters;
        }
        else
        {
            agent = fileOperationsService.Value.GetDefaultMoveFileOperationAgent(parameters);
        }

        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        // A null or non-move request is rejected before either project is checked.
        if (parameters == null || parameters.OperationType != FileOperationType.Move)
            return false;

        return localFileSystemService.IsProjectValid(parameters.SourceLocation.Project) && localFileSystemService.IsProjectValid(parameters.TargetLocation.Project);
    }
}

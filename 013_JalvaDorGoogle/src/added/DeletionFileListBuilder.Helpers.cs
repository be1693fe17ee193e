// Added: the lost half of DeletionFileListBuilder (src/JalvaDor.Google/xg/DeletionFileListBuilder.cs): the helpers that
// turn its lists into file operations. Files go one Delete each; a folder's subfolders (deepest first) and the folder
// itself go as one group run in order; a parent folder to normalize goes as a NormalizedRemoval of its ID.
using System.Linq;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

internal sealed partial class DeletionFileListBuilder
{
    // A container the provider deletes with its contents: what lies under it needs no operation of its own.
    static bool IsSubtreeRoot(DeletionFileListBuilderParameters parameters, IFileSystemContextInfoProvider contextInfoProvider, IFileSystemNode node) =>
        node.NodeType != FileSystemNodeType.File && contextInfoProvider.CanDeleteNonEmpty(node.ID);

    static FileOperationParameters CreateRemovalOperation(DeletionFileListBuilderParameters parameters, string nodeID) =>
        new FileOperationParameters
        {
            OperationType = FileOperationType.Delete,
            SourceLocation = new FileOperationLocation { Project = parameters.Project, ServiceName = parameters.ServiceName, FileSystemNodeID = nodeID },
            Annotations = parameters.Annotations
        };

    FileOperationParameters CreateHierarchicalRemovalOperation(DeletionFileListBuilderParameters parameters, string[] paths)
    {
        var provider = fileSystemProviderService.Value.GetProvider(parameters.Project, parameters.ServiceName);
        return new FileOperationParameters
        {
            Mode = FileOperationMode.Multiple,
            OperationType = FileOperationType.Delete,
            SourceLocation = new FileOperationLocation { Project = parameters.Project, ServiceName = parameters.ServiceName },
            Operations = paths.Select(path => CreateRemovalOperation(parameters, provider.GetNodeIDFromPath(path, FileSystemNodeType.Container))).ToArray(),
            Annotations = parameters.Annotations
        };
    }

    static FileOperationParameters CreateNormalizedRemovalOperation(DeletionFileListBuilderParameters parameters, IFileSystemNode parentNode) =>
        new FileOperationParameters
        {
            OperationType = FileOperationType.NormalizedRemoval,
            SourceLocation = new FileOperationLocation { Project = parameters.Project, ServiceName = parameters.ServiceName, FileSystemNodeID = parentNode.ID },
            Annotations = parameters.Annotations
        };
}

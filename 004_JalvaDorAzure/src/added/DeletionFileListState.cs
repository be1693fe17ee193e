// Missing from the first commit: the deletion list of the Azure file systems, which DeletionFileListBuilderFactory
// builds. A container or share goes as one item (the service removes its contents); a folder goes after what it
// holds: its files, then its sub-folders from the deepest up, then itself (a blob folder is a name prefix with an
// optional marker blob, a share directory must be empty before it goes); a file as itself.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

sealed class DeletionFileListState
{
    [Import]
    IAzureFileSystemService m_FileSystemService;

    public Task<FileBulkOperationParameters> GetFileListAsync(DeletionFileListBuilderParameters parameters, IProgress<int> progress, CancellationToken cancellationToken) =>
        Task.Run(() =>
        {
            bool shares = parameters.ServiceName == StringLookup.GetString(988786369);
            var provider = shares ? (IFileSystemProvider)m_FileSystemService.GetSharesProvider(parameters.Project) : m_FileSystemService.GetBlobsProvider(parameters.Project);
            var ids = new List<string>();

            foreach (var id in parameters.FilesNodeIDs)
            {
                cancellationToken.ThrowIfCancellationRequested();
                bool isTop = provider.RootNodeID.Equals(provider.GetParentNodeID(id), StringComparison.Ordinal);
                if (!isTop && provider.GetNodeByID(id, FileSystemNodeProperties.Type).NodeType == FileSystemNodeType.Container)
                {
                    var children = provider.GetChildNodes(id,
                        new FileSystemChildNodeRetrievalOptions { RetrievalMode = FileSystemChildNodeRetrievalMode.AllChildren, Flags = FileSystemChildNodeRetrievalFlags.Hidden },
                        FileSystemNodeProperties.ID | FileSystemNodeProperties.Path | FileSystemNodeProperties.Type).ToList();
                    ids.AddRange(children.Where(n => n.NodeType == FileSystemNodeType.File).Select(n => n.ID));
                    ids.AddRange(children.Where(n => n.NodeType != FileSystemNodeType.File).OrderByDescending(n => n.Path.Length).Select(n => n.ID));
                }
                ids.Add(id);
                progress?.Report(ids.Count);
            }

            return new FileBulkOperationParameters
            {
                OperationType = FileBulkOperationType.Delete,
                SourceProject = parameters.Project,
                SourceServiceName = parameters.ServiceName,
                OperationItems = ids.Distinct().Select(id => new FileOperationParameters
                {
                    OperationType = FileOperationType.Delete,
                    SourceLocation = new FileOperationLocation { Project = parameters.Project, ServiceName = parameters.ServiceName, FileSystemNodeID = id },
                    Annotations = parameters.Annotations
                }).ToArray()
            };
        }, cancellationToken);
}

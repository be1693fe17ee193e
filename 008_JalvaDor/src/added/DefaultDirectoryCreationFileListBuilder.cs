// Missing from the first commit: written from its caller (FileBulkOperationsService.GetDirectoryCreationFileListBuilder)
// and from the UI that reads the result. Makes the one-operation list that creates the directory; without a given
// directory ID it takes the first free "new folder" name of the provider under the parent.
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

sealed class DefaultDirectoryCreationFileListBuilder : IDirectoryCreationFileListBuilder
{
    [Import]
    IFileSystemProviderService m_FileSystemProviderService;

    volatile bool m_IsRunning;
    volatile bool m_IsCancelled;

    public DirectoryCreationParameters Parameters { get; set; }

    public FileBulkOperationType? OperationType => FileBulkOperationType.CreateDirectory;

    public bool IsRunning => m_IsRunning;

    public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;

    public void Start()
    {
        if (IsRunning || Parameters == null)
            throw new InvalidOperationException();

        m_IsRunning = true;
        m_IsCancelled = false;
        var p = Parameters;

        Task.Run(() =>
        {
            var e = new FileBulkOperationPreparationStopEventArgs();
            try
            {
                e.Result = Build(p);
            }
            catch (Exception ex)
            {
                e.ErrorException = ex;
            }
            e.IsCancelled = m_IsCancelled;
            m_IsRunning = false;
            Stopped?.Invoke(this, e);
        });
    }

    public void Cancel() => m_IsCancelled = true;

    FileBulkOperationParameters Build(DirectoryCreationParameters p)
    {
        var directoryID = p.DirectoryFileNodeID;

        if (directoryID == null)
        {
            var provider = m_FileSystemProviderService.GetProvider(p.Project, p.ServiceName);
            var parentPath = provider.GetNodeByID(p.ParentFileNodeID, FileSystemNodeProperties.Path).Path;

            for (uint index = 1; directoryID == null || provider.DoesNodeExist(directoryID); index++)
                directoryID = provider.GetNodeIDFromPath(provider.GetAbsolutePathFromRelativePath(parentPath, provider.GetNewContainerName(p.ParentFileNodeID, index)), FileSystemNodeType.Container);
        }

        var operation = new FileOperationParameters
        {
            OperationType = FileOperationType.CreateDirectory,
            SourceLocation = new FileOperationLocation { Project = p.Project, ServiceName = p.ServiceName, FileSystemNodeID = directoryID }
        };
        operation.Annotations.MergeWith(p.Annotations);

        return new FileBulkOperationParameters
        {
            OperationType = FileBulkOperationType.CreateDirectory,
            SourceProject = p.Project,
            SourceServiceName = p.ServiceName,
            TargetProject = p.Project,
            TargetServiceName = p.ServiceName,
            OperationItems = new[] { operation }
        };
    }
}

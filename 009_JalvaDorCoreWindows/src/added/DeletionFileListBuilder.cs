// Added: the local deletion list builder (DeletionFileListBuilderFactory's product): one Delete item per chosen node;
// the local delete agent removes a folder with its contents. The parameters' annotations (e.g. the Recycle Bin choice) go with each item.
using System;
using System.Threading;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.Operations;

internal sealed class DeletionFileListBuilder : IDeletionFileListBuilder
{
    Thread _thread;
    volatile bool _isRunning;

    public DeletionFileListBuilderParameters Parameters { get; set; }

    public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;

    public void Start()
    {
        if (IsRunning || Parameters == null)
            throw new InvalidOperationException();
        _isRunning = true;
        lock (this)
        {
            _thread = new Thread(Prepare) { IsBackground = true };
            _thread.Start(Parameters);
        }
    }

    void Prepare(object state)
    {
        try
        {
            var parameters = (DeletionFileListBuilderParameters)state;
            var items = Array.ConvertAll(parameters.FilesNodeIDs, id => new FileOperationParameters
            {
                OperationType = FileOperationType.Delete,
                SourceLocation = new FileOperationLocation { Project = parameters.Project, ServiceName = parameters.ServiceName, FileSystemNodeID = id },
                Annotations = parameters.Annotations
            });
            var result = new FileBulkOperationParameters
            {
                OperationType = FileBulkOperationType.Delete,
                SourceProject = parameters.Project,
                SourceServiceName = parameters.ServiceName,
                OperationItems = items
            };
            Stopped?.Invoke(this, new FileBulkOperationPreparationStopEventArgs { Result = result });
        }
        catch (ThreadAbortException)
        {
            Stopped?.Invoke(this, new FileBulkOperationPreparationStopEventArgs { IsCancelled = true });
        }
        catch (Exception ex)
        {
            Stopped?.Invoke(this, new FileBulkOperationPreparationStopEventArgs { ErrorException = ex });
        }
        finally
        {
            _isRunning = false;
        }
    }

    public void Cancel()
    {
        if (!IsRunning)
            return;
        lock (this)
            _thread.Abort();
    }

    public bool IsRunning => _isRunning;

    public FileBulkOperationType? OperationType => FileBulkOperationType.Delete;
}

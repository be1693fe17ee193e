#region Using Directives

using System;
using System.ComponentModel.Composition;

using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;
using JalvaDor.Contracts.Files.FileSystem.Monitoring.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;

#endregion

[Export(typeof(IFileSystemMonitoringService))]
sealed partial class FileSystemMonitor : IFileSystemMonitoringService
{
    #region Construction

    [ImportingConstructor]
    public FileSystemMonitor(
        ILocalFileSystemMonitoringService fsm,
        ILocalFileSystemService fss)
    {
        localFileSystem = fss;
        provider = localFileSystem.GetProvider();
        localMonitor = fsm;
        localMonitor.EventArrived += HandleMonitoringEvent;
    }

    void HandleMonitoringEvent(object sender, LocalFileSystemMonitoringEventArgs e)
    {
        switch (e.EventType)
        {
            case LocalFileSystemMonitoringEventType.Change:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Change,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.Path,
                            e.IsFile ?
                                FileSystemNodeType.File :
                                FileSystemNodeType.Directory),
                    }
                    );
                break;

            case LocalFileSystemMonitoringEventType.Creation:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Creation,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.Path,
                            e.IsFile ?
                                FileSystemNodeType.File :
                                FileSystemNodeType.Directory),
                    }
                    );
                break;

            case LocalFileSystemMonitoringEventType.Deletion:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Deletion,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.Path,
                            e.IsFile ?
                                FileSystemNodeType.File :
                                FileSystemNodeType.Directory),
                    }
                    );
                break;

            case LocalFileSystemMonitoringEventType.Renaming:
                var ntype = e.IsFile ?
                    FileSystemNodeType.File :
                    FileSystemNodeType.Directory;
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Renaming,
                        OldFileNodeID = provider.GetNodeIDFromPath(e.OldPath, ntype),
                        FileNodeID = provider.GetNodeIDFromPath(e.Path, ntype),
                    }
                    );
                break;

            case LocalFileSystemMonitoringEventType.DriveAddition:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Creation,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.DriveName,
                            FileSystemNodeType.Directory),
                    }
                    );
                break;

            case LocalFileSystemMonitoringEventType.DriveRemoval:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Deletion,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.DriveName,
                            FileSystemNodeType.Directory),
                    }
                    );
                RaiseContainerBecameUnavailable(
                    new FileSystemContainerBecameUnavailableEventArgs
                    {
                        ContainerNodeID = provider.GetNodeIDFromPath(
                            e.DriveName,
                            FileSystemNodeType.Directory),
                        Project = provider.Project,
                    }
                    );
                break;

            case LocalFileSystemMonitoringEventType.DriveUnavailable:
                RaiseContainerBecameUnavailable(
                    new FileSystemContainerBecameUnavailableEventArgs
                    {
                        ContainerNodeID = provider.GetNodeIDFromPath(
                            e.DriveName,
                            FileSystemNodeType.Directory),
                        Project = provider.Project,
                    }
                    );
                break;
        }
    }

    #endregion

    #region IFileSystemMonitoringService Members

    public event EventHandler<FileSystemNodeChangedEventArgs> FileSystemNodeChanged;

    public void RaiseFileSystemNodeChangeEvent(FileSystemNodeChangedEventArgs e)
    {
        var EvHandler = FileSystemNodeChanged;
        if (EvHandler is not null)
            InvokeHandlersSafely(EvHandler, this, e);
    }

    public event EventHandler<FileSystemContainerBecameUnavailableEventArgs>
        FileSystemContainerBecameUnavailable;

    void RaiseContainerBecameUnavailable(FileSystemContainerBecameUnavailableEventArgs e)
    {
        var EvHandler = FileSystemContainerBecameUnavailable;
        if (EvHandler is not null)
            InvokeHandlersSafely(EvHandler, this, e);
    }

    #endregion

    readonly ILocalFileSystemMonitoringService localMonitor;
    readonly ILocalFileSystemService localFileSystem;
    readonly IFileSystemProvider provider;
}

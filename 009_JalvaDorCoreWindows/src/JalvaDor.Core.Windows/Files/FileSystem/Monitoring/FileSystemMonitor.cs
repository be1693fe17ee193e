/*
 * Translates low-level events from the local file-system monitor into project-level change
 * notifications. The constructor fetches the provider once and subscribes to the local monitor, so
 * events start flowing as soon as the object exists. Each local event is mapped to a change type,
 * and its path or drive name is converted by the provider into a node ID. Removing a drive raises
 * both a removal change and a container-unavailable event, while ejecting removable media raises
 * only the latter.
 */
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
        // The provider is read once here and reused for every event, both for its project and for
        // path-to-node conversion.
        provider = localFileSystem.GetProvider();
        localMonitor = fsm;
        // The handler is attached here and never detached in this class.
        localMonitor.EventArrived += HandleMonitoringEvent;
    }

    /// <summary>
    /// Event types not listed below are ignored without raising anything.
    /// </summary>
    void HandleMonitoringEvent(object sender, LocalFileSystemMonitoringEventArgs e)
    {
        switch (e.EventType)
        {
            case LocalFileSystemMonitoringEventType.Changed:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Changed,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.Path,
                            e.IsFile ?
                                FileSystemNodeType.File :
                                FileSystemNodeType.Container),
                    }
                    );
                break;

            case LocalFileSystemMonitoringEventType.Created:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Added,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.Path,
                            e.IsFile ?
                                FileSystemNodeType.File :
                                FileSystemNodeType.Container),
                    }
                    );
                break;

            case LocalFileSystemMonitoringEventType.Deleted:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Removed,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.Path,
                            e.IsFile ?
                                FileSystemNodeType.File :
                                FileSystemNodeType.Container),
                    }
                    );
                break;

            // Old and new paths share one node type, so a rename converts both IDs the same way.
            case LocalFileSystemMonitoringEventType.Renamed:
                var ntype = e.IsFile ?
                    FileSystemNodeType.File :
                    FileSystemNodeType.Container;
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Renamed,
                        OldFileNodeID = provider.GetNodeIDFromPath(e.OldPath, ntype),
                        FileNodeID = provider.GetNodeIDFromPath(e.Path, ntype),
                    }
                    );
                break;

            // Drives are always treated as containers and are identified by drive name instead of
            // path.
            case LocalFileSystemMonitoringEventType.DriveAdded:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Added,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.DriveName,
                            FileSystemNodeType.Container),
                    }
                    );
                break;

            case LocalFileSystemMonitoringEventType.DriveRemoved:
                RaiseFileSystemNodeChangeEvent(
                    new FileSystemNodeChangedEventArgs
                    {
                        Project = provider.Project,
                        ChangeType = FileSystemNodeChangeType.Removed,
                        FileNodeID = provider.GetNodeIDFromPath(
                            e.DriveName,
                            FileSystemNodeType.Container),
                    }
                    );
                // Listeners get two notifications for a removed drive: first the node removal,
                // then the container becoming unavailable.
                RaiseContainerBecameUnavailable(
                    new FileSystemContainerBecameUnavailableEventArgs
                    {
                        ContainerNodeID = provider.GetNodeIDFromPath(
                            e.DriveName,
                            FileSystemNodeType.Container),
                        Project = provider.Project,
                    }
                    );
                break;

            // Ejected media only marks the drive's container unavailable; no node removal is
            // reported.
            case LocalFileSystemMonitoringEventType.RemovableMediaEjected:
                RaiseContainerBecameUnavailable(
                    new FileSystemContainerBecameUnavailableEventArgs
                    {
                        ContainerNodeID = provider.GetNodeIDFromPath(
                            e.DriveName,
                            FileSystemNodeType.Container),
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
        // Copying the delegate to a local first keeps it from becoming null between the check and
        // the call if a handler unsubscribes meanwhile.
        var EvHandler = FileSystemNodeChanged;
        if (EvHandler is not null)
            InvokeHandlersSafely(EvHandler, this, e);
    }

    public event EventHandler<FileSystemContainerBecameUnavailableEventArgs>
        FileSystemContainerBecameUnavailable;

    void RaiseContainerBecameUnavailable(FileSystemContainerBecameUnavailableEventArgs e)
    {
        // The same local-copy pattern is used here before the handlers are invoked.
        var EvHandler = FileSystemContainerBecameUnavailable;
        if (EvHandler is not null)
            InvokeHandlersSafely(EvHandler, this, e);
    }

    #endregion

    readonly ILocalFileSystemMonitoringService localMonitor;
    readonly ILocalFileSystemService localFileSystem;
    readonly IFileSystemProvider provider;
}

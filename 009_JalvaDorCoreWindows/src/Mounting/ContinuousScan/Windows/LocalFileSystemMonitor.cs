/*
 * Watches local storage for file and directory changes and for drives and volumes coming and
 * going, and reports all of it through one EventArrived event. Monitoring starts lazily the first
 * time a handler subscribes. A background task then sets up one pair of FileSystemWatchers per
 * eligible drive root, plus WMI watchers whose callbacks add or remove those pairs as drives
 * appear and disappear. The pairs live in a shared case-insensitive map guarded by its own lock,
 * while start and stop are serialized on syncRoot. Dispose tears everything down in reverse order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

using JalvaDor.Contracts.Files.FileSystem.Monitoring.Local;

[Export(typeof(ILocalFileSystemMonitoringService))]
internal sealed partial class LocalFileSystemMonitor : ILocalFileSystemMonitoringService, IDisposable
{
  private readonly object syncRoot = new object();
  /// <summary>
  /// Volatile so the unlocked fast-path checks in StartMonitoring, Dispose and the event accessor
  /// see the latest value written under syncRoot.
  /// </summary>
  private volatile bool isStarted;
  private EventHandler<LocalFileSystemMonitoringEventArgs> arrivedHandler;
  private ManagementEventWatcher volumeWatcher;
  private ManagementEventWatcher volumeChangeWatcher;
  private ManagementEventWatcher driveAddedWatcher;
  private ManagementEventWatcher driveRemovedWatcher;
  /// <summary>
  /// Keyed by drive name, ignoring case, so "c:\" and "C:\" map to the same entry, and each drive
  /// holds at most one watcher pair.
  /// </summary>
  private readonly Dictionary<string, DriveWatchers> driveWatchers = new Dictionary<string, DriveWatchers>(StringComparer.OrdinalIgnoreCase);

  public bool IsStarted
  {
    get { return isStarted; }
  }

  /// <summary>
  /// Uses double-checked locking: several subscriptions can each queue a start task before the
  /// first one finishes, but only one gets past the second check. ServiceStarted is raised after
  /// the lock is released, so handlers run without holding syncRoot.
  /// </summary>
  private void StartMonitoring()
  {
    if (isStarted)
      return;
    lock (syncRoot)
    {
      if (isStarted)
        return;
      StartWatchers();
      isStarted = true;
    }
    RaiseEventArrived(new LocalFileSystemMonitoringEventArgs { EventType = LocalFileSystemMonitoringEventType.ServiceStarted });
  }

  private void StartWatchers()
  {
    // A '/' separator selects the folder-based setup instead of the drive and WMI watchers below.
    if (Path.DirectorySeparatorChar == '/')
    {
      AddUnixFolderWatchers(); // no drives and no WMI here (Mono: its watcher throws, even from its finalizer), so no drive arrival or removal events
      return;
    }
    // Existing drives are registered before the device and volume watchers start. A drive reported
    // again later is ignored by the duplicate check in AddWatchers.
    AddAllDriveWatchers();
    StartDeviceWatchers();
    StartVolumeWatcher();
  }

  /// <summary>
  /// Only stops if monitoring was started. Because isStarted goes back to false, a later
  /// subscription to EventArrived starts monitoring again.
  /// </summary>
  public void Dispose()
  {
    if (!isStarted)
      return;
    lock (syncRoot)
    {
      if (!isStarted)
        return;
      StopWatchers();
      isStarted = false;
    }
  }

  /// <summary>
  /// Tears down in the reverse of the start order, so the WMI sources stop before the drive map is
  /// emptied.
  /// </summary>
  private void StopWatchers()
  {
    StopVolumeWatcher();
    StopDeviceWatchers();
    RemoveAllDriveWatchers();
  }

  public event EventHandler<LocalFileSystemMonitoringEventArgs> EventArrived
  {
    add
    {
      arrivedHandler += value;
      // The check is unlocked, so it may queue a redundant task. StartMonitoring's own checks make
      // that harmless.
      if (!isStarted)
        Task.Factory.StartNew(StartMonitoringInBackground, TaskCreationOptions.LongRunning);
    }
    remove { arrivedHandler -= value; }
  }

  private void RaiseEventArrived(LocalFileSystemMonitoringEventArgs args)
  {
    // The delegate is copied to a local so a concurrent remove cannot empty the field between the
    // null check and the call.
    var handler = arrivedHandler;
    if (handler != null)
      InvokeHandlersSafely(handler, this, args);
  }

  private void StartVolumeWatcher()
  {
    var query = new WqlEventQuery
    {
      EventClassName = StringResolver.GetString(-1741635275),
      WithinInterval = new TimeSpan(0, 0, 1),
      Condition = StringResolver.GetString(-1741635309)
    };
    // The scope is built with privileges enabled and default authentication. The query asks WMI to
    // poll at a one-second interval.
    var options = new ConnectionOptions { EnablePrivileges = true, Authority = null, Authentication = AuthenticationLevel.Default };
    var scope = new ManagementScope(StringResolver.GetString(-1741635131), options);
    volumeWatcher = new ManagementEventWatcher(scope, query);
    volumeWatcher.EventArrived += OnVolumeWatcherEvent;
    volumeWatcher.Start();
  }

  private void StopVolumeWatcher()
  {
    if (volumeWatcher != null)
    {
      volumeWatcher.EventArrived -= OnVolumeWatcherEvent;
      volumeWatcher.Dispose();
      volumeWatcher = null;
    }
  }

  private void OnVolumeWatcherEvent(object sender, EventArrivedEventArgs e)
  {
    // The drive name is a property of the embedded instance with a fixed suffix appended. Whether
    // a second property holds a value decides mount versus unmount.
    var instance = (ManagementBaseObject)e.NewEvent[StringResolver.GetString(-1741635149)];
    var driveName = (string)instance[StringResolver.GetString(-1741635170)] + StringResolver.GetString(-1741632763);
    if (instance.Properties[StringResolver.GetString(-1741635181)].Value != null)
    {
      OnVolumeMounted(driveName);
      return;
    }
    OnVolumeUnmounted(driveName);
  }

  private void OnVolumeMounted(string driveName)
  {
    RaiseEventArrived(new LocalFileSystemMonitoringEventArgs { DriveName = driveName, EventType = LocalFileSystemMonitoringEventType.RemovableMediaInserted });
    AddDriveWatchers(driveName);
  }

  private void OnVolumeUnmounted(string driveName)
  {
    RaiseEventArrived(new LocalFileSystemMonitoringEventArgs { DriveName = driveName, EventType = LocalFileSystemMonitoringEventType.RemovableMediaEjected });
    RemoveDriveWatchers(driveName);
  }

  private void StartDeviceWatchers()
  {
    volumeChangeWatcher = new ManagementEventWatcher(StringResolver.GetString(-1741635198));
    volumeChangeWatcher.EventArrived += OnDeviceWatcherEvent;
    volumeChangeWatcher.Start();
    driveAddedWatcher = new ManagementEventWatcher(StringResolver.GetString(-1741635498));
    driveAddedWatcher.EventArrived += OnDriveAddedEvent;
    driveAddedWatcher.Start();
    driveRemovedWatcher = new ManagementEventWatcher(StringResolver.GetString(-1741635371));
    driveRemovedWatcher.EventArrived += OnDriveRemovedEvent;
    driveRemovedWatcher.Start();
  }

  private void OnDeviceWatcherEvent(object sender, EventArrivedEventArgs e)
  {
    // Only the first character of the property text is inspected: '2' adds the drive, '3' removes
    // it, and any other value is ignored.
    switch (e.NewEvent[StringResolver.GetString(-1741633708)].ToString()[0])
    {
      case '2':
        // If the property is null, the null-conditional yields an empty string, so the drive name
        // is just the suffix.
        OnDriveAdded(e.NewEvent[StringResolver.GetString(-1741633724)]?.ToString() + StringResolver.GetString(-1741632763));
        break;
      case '3':
        OnDriveRemoved(e.NewEvent[StringResolver.GetString(-1741633724)]?.ToString() + StringResolver.GetString(-1741632763));
        break;
    }
  }

  private void OnDriveAddedEvent(object sender, EventArrivedEventArgs e)
  {
    var instance = e.NewEvent[StringResolver.GetString(-1741635149)] as ManagementBaseObject;
    if (instance != null)
      OnDriveAdded(instance[StringResolver.GetString(-1741633740)]?.ToString() + StringResolver.GetString(-1741632763));
  }

  private void OnDriveRemovedEvent(object sender, EventArrivedEventArgs e)
  {
    var instance = e.NewEvent[StringResolver.GetString(-1741635149)] as ManagementBaseObject;
    if (instance != null)
      OnDriveRemoved(instance[StringResolver.GetString(-1741633740)]?.ToString() + StringResolver.GetString(-1741632763));
  }

  private void OnDriveAdded(string driveName)
  {
    RaiseEventArrived(new LocalFileSystemMonitoringEventArgs { EventType = LocalFileSystemMonitoringEventType.DriveAdded, DriveName = driveName });
    AddDriveWatchers(driveName);
  }

  private void OnDriveRemoved(string driveName)
  {
    RaiseEventArrived(new LocalFileSystemMonitoringEventArgs { EventType = LocalFileSystemMonitoringEventType.DriveRemoved, DriveName = driveName });
    RemoveDriveWatchers(driveName);
  }

  /// <summary>
  /// First throws InvalidOperationException when no current drive has the given name, ignoring
  /// case, so the add path raises rather than skipping an absent drive.
  /// </summary>
  private DriveInfo FindDrive(string driveName)
  {
    return DriveInfo.GetDrives().First(drive => StringComparer.OrdinalIgnoreCase.Equals(drive.Name, driveName));
  }

  /// <summary>
  /// The three watchers are always created together in StartDeviceWatchers, so checking one for
  /// null covers all three.
  /// </summary>
  private void StopDeviceWatchers()
  {
    if (volumeChangeWatcher != null)
    {
      volumeChangeWatcher.EventArrived -= OnDeviceWatcherEvent;
      volumeChangeWatcher.Dispose();
      volumeChangeWatcher = null;
      driveAddedWatcher.EventArrived -= OnDriveAddedEvent;
      driveAddedWatcher.Dispose();
      driveAddedWatcher = null;
      driveRemovedWatcher.EventArrived -= OnDriveRemovedEvent;
      driveRemovedWatcher.Dispose();
      driveRemovedWatcher = null;
    }
  }

  private void OnFileRenamed(object sender, RenamedEventArgs e)
  {
    try
    {
      // IsFile comes from the sending watcher's filter. Events from the file watcher, whose filter
      // includes FileName, report true, and events from the directory watcher report false.
      RaiseEventArrived(new LocalFileSystemMonitoringEventArgs
      {
        OldPath = e.OldFullPath,
        Path = e.FullPath,
        IsFile = ((FileSystemWatcher)sender).NotifyFilter.HasFlag(NotifyFilters.FileName),
        EventType = LocalFileSystemMonitoringEventType.Renamed
      });
    }
    catch (PathTooLongException)
    {
      // If building or raising the event throws PathTooLongException, the event is dropped without
      // notifying anyone.
      return;
    }
  }

  private void OnFileDeleted(object sender, FileSystemEventArgs e)
  {
    try
    {
      RaiseEventArrived(new LocalFileSystemMonitoringEventArgs
      {
        Path = e.FullPath,
        IsFile = ((FileSystemWatcher)sender).NotifyFilter.HasFlag(NotifyFilters.FileName),
        EventType = LocalFileSystemMonitoringEventType.Deleted
      });
    }
    catch (PathTooLongException)
    {
      return;
    }
  }

  private void OnFileCreated(object sender, FileSystemEventArgs e)
  {
    try
    {
      RaiseEventArrived(new LocalFileSystemMonitoringEventArgs
      {
        Path = e.FullPath,
        IsFile = ((FileSystemWatcher)sender).NotifyFilter.HasFlag(NotifyFilters.FileName),
        EventType = LocalFileSystemMonitoringEventType.Created
      });
    }
    catch (PathTooLongException)
    {
      return;
    }
  }

  private void OnFileChanged(object sender, FileSystemEventArgs e)
  {
    try
    {
      RaiseEventArrived(new LocalFileSystemMonitoringEventArgs
      {
        Path = e.FullPath,
        IsFile = ((FileSystemWatcher)sender).NotifyFilter.HasFlag(NotifyFilters.FileName),
        EventType = LocalFileSystemMonitoringEventType.Changed
      });
    }
    catch (PathTooLongException)
    {
      return;
    }
  }

  private void AddDriveWatchers(string driveName)
  {
    var drive = FindDrive(driveName);
    // Drives that are not ready, and network, CD-ROM or unknown drives, get no watchers. A newly
    // added or mounted drive of those kinds is reported but not monitored.
    if (!drive.IsReady || drive.DriveType == DriveType.Network || drive.DriveType == DriveType.CDRom || drive.DriveType == DriveType.Unknown)
      return;
    // The registration key is DriveInfo's own drive name, not the caller's string, so a name that
    // only matches case-insensitively still lands under the drive's real name.
    AddWatchers(drive.Name, drive.RootDirectory.Name);
  }

  private void AddWatchers(string key, string rootPath)
  {
    // Each watcher gets a 65536-byte (64 KB) buffer and covers the whole drive tree through
    // IncludeSubdirectories.
    var fileWatcher = new FileSystemWatcher
    {
      InternalBufferSize = 65536,
      NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
      IncludeSubdirectories = true,
      Path = rootPath,
      Filter = StringResolver.GetString(-1741632258),
      EnableRaisingEvents = true
    };
    SubscribeWatcher(fileWatcher);
    // A second watcher with a DirectoryName filter is needed for directory events, because the
    // first watcher's filter only covers file names.
    var directoryWatcher = new FileSystemWatcher
    {
      InternalBufferSize = 65536,
      NotifyFilter = NotifyFilters.DirectoryName | NotifyFilters.LastWrite,
      IncludeSubdirectories = true,
      Path = rootPath,
      Filter = StringResolver.GetString(-1741632258),
      EnableRaisingEvents = true
    };
    SubscribeWatcher(directoryWatcher);
    bool added;
    // Both watchers are built outside the lock. Only the map check and insert are locked, so two
    // concurrent adds for one drive race only on the insert.
    lock (driveWatchers)
    {
      added = !driveWatchers.ContainsKey(key);
      if (added)
        driveWatchers.Add(key, new DriveWatchers
        {
          fileWatcher = fileWatcher,
          directoryWatcher = directoryWatcher
        });
    }
    // The losing side of a duplicate add, such as a drive reported by both the volume and the
    // device watchers, unsubscribes and disposes the pair it just created.
    if (!added)
    {
      UnsubscribeWatcher(fileWatcher);
      fileWatcher.Dispose();
      UnsubscribeWatcher(directoryWatcher);
      directoryWatcher.Dispose();
    }
  }

  private void SubscribeWatcher(FileSystemWatcher watcher)
  {
    watcher.Changed += OnFileChanged;
    watcher.Created += OnFileCreated;
    watcher.Deleted += OnFileDeleted;
    watcher.Renamed += OnFileRenamed;
  }

  private void UnsubscribeWatcher(FileSystemWatcher watcher)
  {
    watcher.Changed -= OnFileChanged;
    watcher.Created -= OnFileCreated;
    watcher.Deleted -= OnFileDeleted;
    watcher.Renamed -= OnFileRenamed;
  }

  private void AddAllDriveWatchers()
  {
    foreach (var drive in DriveInfo.GetDrives())
      AddDriveWatchers(drive.Name);
  }

  private void RemoveDriveWatchers(string driveName)
  {
    DriveWatchers watchers;
    // The entry is removed under the lock, but disposal happens outside it. An unknown name leaves
    // watchers null, making the call a no-op.
    lock (driveWatchers)
      if (driveWatchers.TryGetValue(driveName, out watchers))
        driveWatchers.Remove(driveName);
    if (watchers != null)
    {
      UnsubscribeWatcher(watchers.fileWatcher);
      watchers.fileWatcher.Dispose();
      UnsubscribeWatcher(watchers.directoryWatcher);
      watchers.directoryWatcher.Dispose();
    }
  }

  private void RemoveAllDriveWatchers()
  {
    DriveWatchers[] allWatchers;
    lock (driveWatchers)
    {
      // The values are snapshotted and the map cleared inside the lock. Slow watcher disposal then
      // runs without blocking concurrent adds or removes.
      allWatchers = driveWatchers.Values.ToArray();
      driveWatchers.Clear();
    }
    foreach (var watchers in allWatchers)
    {
      UnsubscribeWatcher(watchers.fileWatcher);
      watchers.fileWatcher.Dispose();
      UnsubscribeWatcher(watchers.directoryWatcher);
      watchers.directoryWatcher.Dispose();
    }
  }

  private void StartMonitoringInBackground()
  {
    StartMonitoring();
  }

  /// <summary>
  /// Holds the file watcher and the directory watcher that together cover one drive root.
  /// </summary>
  private sealed class DriveWatchers
  {
    public FileSystemWatcher fileWatcher;
    public FileSystemWatcher directoryWatcher;
  }
}

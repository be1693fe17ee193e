// Helper types of FileSystemView that the first commit's pieces use and no piece holds.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.Windows.Contracts.UI.Files;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace Dialogs
{
    partial class FileSystemView
    {
        /// <summary>What a node change asks to reload of a listed node.</summary>
        [Flags]
        private enum ChangeKind
        {
            None = 0,
            ForListingPurposes = 1,
            ForDetailsPurpose = 2,
            ForFileTypeImages = 4,
            Created = ForListingPurposes | ForDetailsPurpose | ForFileTypeImages,
            Changed = ForDetailsPurpose | ForFileTypeImages,
            Renamed = ForListingPurposes | ForDetailsPurpose | ForFileTypeImages,
        }

        /// <summary>The selection to restore after the items are reloaded.</summary>
        private sealed class SelectionSnapshot
        {
            public string[] SelectedIDs { get; set; }
            public string[] AlternateIDs { get; set; }
            public string ParentID { get; set; }
            public int StartIndex { get; set; } = -1;
            public int Count { get; set; } = 1;
            public bool ResetFocus { get; set; }
        }

        /// <summary>The arguments of one background load of the current location.</summary>
        private sealed class LoadRequest
        {
            private string locationID;
            private FileSystemViewMode viewMode;

            public string GetLocationID() { return locationID; }
            public void SetLocationID(string value) { locationID = value; }
            public FileSystemViewMode GetViewMode() { return viewMode; }
            public void SetViewMode(FileSystemViewMode value) { viewMode = value; }
        }

        /// <summary>The arguments of one background load of node images.</summary>
        private sealed class NodeImageRequest
        {
            private string nodeID;
            private FileSystemViewMode viewMode;

            public string GetNodeID() { return nodeID; }
            public void SetNodeID(string value) { nodeID = value; }
            public FileSystemViewMode GetViewMode() { return viewMode; }
            public void SetViewMode(FileSystemViewMode value) { viewMode = value; }
        }

        /// <summary>One place of the back/forward history: a location and the search shown in it.</summary>
        private struct HistoryEntry : IEquatable<HistoryEntry>
        {
            public string NodeID { get; set; }
            public string Filter { get; set; }

            public bool Equals(HistoryEntry other)
            {
                return string.Equals(NodeID, other.NodeID, StringComparison.Ordinal) && string.Equals(Filter, other.Filter, StringComparison.Ordinal);
            }

            public override bool Equals(object obj) { return obj is HistoryEntry && Equals((HistoryEntry)obj); }
            public override int GetHashCode() { return (NodeID ?? string.Empty).GetHashCode() ^ (Filter ?? string.Empty).GetHashCode(); }
            public static bool operator ==(HistoryEntry first, HistoryEntry second) { return first.Equals(second); }
            public static bool operator !=(HistoryEntry first, HistoryEntry second) { return !first.Equals(second); }
        }

        /// <summary>A listed node found by ID, with its index in the list.</summary>
        private sealed class NodeLookupResult
        {
            private int index;

            public IFileSystemNode Node { get; set; }
            public int GetIndex() { return index; }
            public void SetIndex(int value) { index = value; }
        }

        /// <summary>A change of a node reported by the monitoring service, waiting to be shown.</summary>
        private sealed class PendingNodeChange
        {
            public Guid ProjectID { get; set; }
            public string FileNodeID { get; set; }
            public string OldFileNodeID { get; set; }
            public FileSystemNodeChangeType ChangeType { get; set; }
            public FileSystemNode Node { get; set; }
        }

        /// <summary>A rename among the pending changes: the key the node had before, and the node after.</summary>
        private sealed class PendingRename
        {
            public string OldKey { get; set; }
            public FileSystemNode Node { get; set; }
        }

        /// <summary>Batches the view's notifications while a set of changes is applied.</summary>
        private sealed class ViewNotifier
        {
            private readonly FileSystemView owner;
            private int updateCount;
            private bool selectionChangePending;

            public ViewNotifier(FileSystemView owner)
            {
                this.owner = owner;
            }

            public void BeginUpdate()
            {
                updateCount++;
            }

            public void EndUpdate()
            {
                if (updateCount > 0)
                    updateCount--;
                if (updateCount == 0 && selectionChangePending)
                {
                    selectionChangePending = false;
                    owner.RaiseSelectionChanged(EventArgs.Empty);
                }
            }

            public bool ShouldNotify()
            {
                if (updateCount == 0)
                    return true;
                selectionChangePending = true;
                return false;
            }

            public void RaiseIdle()
            {
                owner.Dispatcher.BeginInvoke((Action)owner.UpdateCommandStates, DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>Runs queued actions one after another on the thread pool.</summary>
        private sealed class ThreadPoolQueueWorker
        {
            private readonly Queue<Action> actions = new Queue<Action>();
            private bool isRunning;

            public void EnqueueAction(Action action)
            {
                lock (actions)
                {
                    actions.Enqueue(action);
                    if (isRunning)
                        return;
                    isRunning = true;
                }
                ThreadPool.QueueUserWorkItem(delegate { Run(); });
            }

            private void Run()
            {
                while (true)
                {
                    Action action;
                    lock (actions)
                    {
                        if (actions.Count == 0)
                        {
                            isRunning = false;
                            return;
                        }
                        action = actions.Dequeue();
                    }
                    try
                    {
                        action();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>Shows the error of a failed load of the current location.</summary>
        private sealed class LoadFailureHandler
        {
            public FileSystemView Owner { get; set; }
            public Exception Exception { get; set; }

            public void Handle()
            {
                Owner.searchPanel.Visibility = Visibility.Collapsed;
                Owner.statusTextBlock.Visibility = Visibility.Collapsed;
                Owner.SetSuppressed(false);
                Owner.messageBoxService.Show(Exception.Message, ResourceStrings.GetString(1711082723), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
            }
        }

        /// <summary>The breadcrumbs of the current provider: the chain of containers from the root to a path.</summary>
        private sealed class PendingChanges : IBreadcrumbsPathService
        {
            private IFileSystemProvider provider;

            public void SetProvider(IFileSystemProvider value)
            {
                provider = value;
            }

            public object[] GetBreadcrumbItemsFromPath(string path)
            {
                if (provider == null || string.IsNullOrEmpty(path))
                    return new object[0];
                var items = new List<object>();
                string nodeID = provider.GetNodeIDFromPath(path, FileSystemNodeType.Container);
                while (nodeID != null)
                {
                    IFileSystemNode node = provider.GetNodeByID(nodeID, FileSystemNodeProperties.Name | FileSystemNodeProperties.Path);
                    items.Insert(0, new FileSystemNode { ID = nodeID, Name = node.Name, Path = node.Path });
                    nodeID = provider.GetParentNodeID(nodeID);
                }
                return items.ToArray();
            }

            public string GetPathFromBreadcrumbItem(object[] breadcrumbItems, int itemIndex)
            {
                return ((IFileSystemNode)breadcrumbItems[itemIndex]).Path;
            }
        }
    }
}

/// <summary>The node a list view is about to act on (e.g. start a mouse selection from); set Cancel to stop it.</summary>
internal sealed class NavigationEventArgs : EventArgs
{
    public NavigationEventArgs(IFileSystemNode node)
    {
        Node = node;
    }

    public IFileSystemNode Node { get; private set; }

    public bool Cancel { get; set; }
}

/*
 * Connects one Amazon cloud connection to the shell. AddUi registers this object as a cloud
 * explorer node provider and subscribes to explorer and tool window events, and RemoveUi undoes
 * that in reverse order. Nodes are looked up by id in an ordinal dictionary.
 * ApplyConnectionChanges compares the previous connection with the edited one, refreshes only what
 * changed, and rebuilds an open tool window when the connection string differs. The versioning
 * toolbar action is shown or hidden according to the bucket's versioning status, and Dispose
 * releases the workbench.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Cloud;
using JalvaDor.Contracts.CloudExplorer;
using JalvaDor.Contracts.FileSystem;
using JalvaDor.Contracts.Shell.ToolWindows;

internal sealed partial class CloudUiHost : ICloudUiProvider, ICloudExplorerNodeProvider, IDisposable
{
    public CloudUiHost()
    {
        // The ordinal comparer makes id lookups exact and case-sensitive; 8 is only the starting
        // capacity.
        nodesById = new Dictionary<string, ExplorerNode>(8, StringComparer.Ordinal);
    }

    public CloudConnectionInfo Connection
    {
        get { return connectionInfo; }
    }

    public void AddUi()
    {
        UpdateInCloudExplorer();

        // Each call adds another subscription, so each AddUi must be paired with exactly one
        // RemoveUi.
        toolWindows.ToolWindowCloseRequested += OnToolWindowCloseRequested;
        toolWindows.ToolWindowActivated += OnToolWindowActivated;

        cloudExplorer.AddNodeProvider(this);
        cloudExplorer.NodeActivated += OnCloudExplorerNodeActivated;
    }

    public void RemoveUi()
    {
        RemoveInFileExplorer();

        // Unsubscribes in the reverse order of AddUi.
        cloudExplorer.NodeActivated -= OnCloudExplorerNodeActivated;
        cloudExplorer.RemoveNodeProvider(this);

        toolWindows.ToolWindowActivated -= OnToolWindowActivated;
        toolWindows.ToolWindowCloseRequested -= OnToolWindowCloseRequested;
    }

    public void ApplyConnectionChanges(CloudConnectionInfo connection)
    {
        // Read before UpdateInCloudExplorer(connection) so that each check below compares the
        // previous values with the new ones.
        var connection1 = Connection;
        UpdateInCloudExplorer(connection);

        if (connection1.Priority != connection.Priority)
        {
            cloudExplorer.RefreshNode(rootNode.Id);
        }

        if (!connection1.DisplayName.Equals(connection.DisplayName, StringComparison.Ordinal))
        {
            rootNode.SetDisplayName(connection.DisplayName);
            cloudExplorer.RefreshNode(rootNode.Id);

            // The window is only touched while it is open; otherwise toolWindow is not used.
            if (isToolWindowOpen)
            {
                toolWindow.SetDisplayName(connection.DisplayName);
                toolWindows.RefreshToolWindow(toolWindow.Id);
            }
        }

        if (!connection1.ConnectionString.Equals(connection.ConnectionString, StringComparison.Ordinal))
        {
            var toolWindowPositioning = null as ToolWindowPositioningInfo?;
            // The flag is captured before removal so the window is reopened at its saved position
            // only if it was open. A closed window stays closed and just loses its cached
            // toolWindow and workbench.
            var isPopulatedFilesystem = isToolWindowOpen;
            if (isPopulatedFilesystem)
            {
                toolWindowPositioning = toolWindows.GetToolWindowPositioning(toolWindow.Id);
                RemoveInFileExplorer();
            }
            toolWindow = null;
            workbench = null;

            if (isPopulatedFilesystem)
            {
                UpdateInCloudExplorer(toolWindowPositioning);
            }
        }
    }

    public bool TryGetNodeById(string id, out ICloudExplorerNode node)
    {
        // Dictionary.TryGetValue throws on a null key, so a null id is reported as not found
        // instead.
        if (id == null)
        {
            node = null;
            return false;
        }

        ExplorerNode entry;
        if (nodesById.TryGetValue(id, out entry))
        {
            node = entry;
            return true;
        }

        node = null;
        return false;
    }

    private async Task UpdateVersioningToolbarAction(string nodeId)
    {
        // A null parent id leads to the else branch, which hides the versioning action.
        var parentNodeId = ((IFileSystemProvider)fileSystemProvider).GetParentNodeId(nodeId);

        if (parentNodeId != null)
        {
            AmazonBucketVersioningInfo bucketVersioningInfo = null;
            var parentBucketIdc = fileSystemProvider.GetParentBucketId(nodeId);
            try
            {
                // The lookup runs on the thread pool. Any failure is swallowed and leaves
                // bucketVersioningInfo null, which hides the action just as an unversioned bucket
                // does.
                bucketVersioningInfo = await
                     Task.Run(() => FileExplorerSettings.GetVersioningInfo(ConnectionString, parentBucketIdc));
            }
            catch (Exception)
            { }

            // The Contains checks keep the action from being added twice or removed when it is
            // absent.
            var hasCustomAction = workbench.LeftPanel.CustomToolbarActions.Contains(GetVersioningToolbarAction());
            if (bucketVersioningInfo != null && bucketVersioningInfo.Status != AmazonBucketVersioningStatus.Unversioned)
            {
                if (!hasCustomAction)
                {
                    workbench.LeftPanel.CustomToolbarActions.Add(GetVersioningToolbarAction());
                }
            }
            else
            {
                if (hasCustomAction)
                {
                    workbench.LeftPanel.CustomToolbarActions.Remove(GetVersioningToolbarAction());
                }
            }
        }
        else
        {
            if (workbench.LeftPanel.CustomToolbarActions.Contains(GetVersioningToolbarAction()))
            {
                workbench.LeftPanel.CustomToolbarActions.Remove(GetVersioningToolbarAction());
            }
        }
    }

    public int Priority
    {
        get { return Connection.Priority; }
    }

    #region ICloudUiProvider Members

    public ICloudExplorerNodeProvider CloudExplorerNodeProvider
    {
        get { return this; }
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
        if (workbench != null)
        {
            ((IDisposable)workbench).Dispose();
            // Clearing the field makes a second Dispose call do nothing.
            workbench = null;
        }
    }

    #endregion
}

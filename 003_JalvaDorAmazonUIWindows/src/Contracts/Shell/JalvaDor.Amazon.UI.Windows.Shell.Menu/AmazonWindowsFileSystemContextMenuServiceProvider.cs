/*
 * Builds the Amazon-specific context menu for selected file system nodes, as one group holding
 * three commands: restore deleted objects, view versions and get download link. SetProject must
 * run before a non-empty selection is passed in, because it resolves the file system provider that
 * every object-name lookup goes through. The commands are created once, on the first menu request,
 * and the same instances are reused afterwards. Each request recomputes their visibility and
 * enabled state from the selected node IDs. When a command runs, its handler reads the selection
 * back from the command's DataContext and opens the matching Amazon UI service.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.PublicLink;
using JalvaDor.Amazon.Contracts.PublicLink.UI;
using JalvaDor.Amazon.Contracts.Versioning;
using JalvaDor.Amazon.Contracts.Versioning.UI;
using JalvaDor.Contracts.Files;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;

internal sealed class FileSystemContextMenuProvider :
    IFileSystemContextMenuServiceProvider {
    #region Private Fields

    /// <summary>
    /// Filled by MEF import; SetProject uses it to resolve the provider for the current project.
    /// </summary>
    [Import] private IAmazonFileSystemService mAmazonFileSystemService;

    private IProject
        mProject;

    private IAmazonFileSystemProvider mFileSystemProvider;

    private MenuItemCommand
        mGetDownloadLinkCommand,
        mViewVersionsCommand,
        mRestoreDeletedObjectsCommand;

    private MenuItemGroup
        mMenuItemGroup;

    private bool mInitialized;

    [Import] private IAmazonPublicLinkUIService mPublicLinkUIService;

    [Import] private IAmazonFileVersioningUIService mFileVersioningUIService;

    [Import] private IAmazonFileVersioningService mFileVersioningService;

    #endregion

    public IProject
        GetProject() {
        return
            mProject;
    }

    public void SetProject(IProject project) {
        // Re-setting the same project keeps the provider already resolved instead of asking the
        // service again.
        if (mProject == project) {
            return;
        }

        mProject =
            project;

        // This is the only place the provider is assigned, so object-name and bucket lookups
        // depend on a prior SetProject call.
        mFileSystemProvider =
            mAmazonFileSystemService.GetProvider(mProject);
    }

    #region Private Methods

    /// <summary>
    /// Runs once, guarded by mInitialized; later requests only change IsVisible and IsEnabled on
    /// these same command instances.
    /// </summary>
    private void Initialize() {
        mGetDownloadLinkCommand = new MenuItemCommand {
            Text = StringTable.DecryptString ( 47006075 ),
            KeyGesture = new KeyGestureInfo {
                Key = StringTable.DecryptString ( 47005973 ),
                Modifiers = StringTable.DecryptString ( 47005981 )
            }
        };

        mGetDownloadLinkCommand.
            Executed +=
            GetDownloadLink_Executed;

        mViewVersionsCommand = new MenuItemCommand {
            Text = StringTable.DecryptString ( 47005961 ),
            KeyGesture = new KeyGestureInfo {
                Key = StringTable.DecryptString ( 47005986 ),
                Modifiers = StringTable.DecryptString ( 47005981 )
            }
        };

        mViewVersionsCommand.
            Executed +=
            ViewVersions_Executed;

        mRestoreDeletedObjectsCommand = new MenuItemCommand {
            Text = StringTable.DecryptString ( 47005994 )
        };

        mRestoreDeletedObjectsCommand.
            Executed +=
            RestoreDeletedObjects_Executed;

        #region Menu item groups

        // The group lists its commands as restore, view versions, then download link, with
        // priority 1.
        mMenuItemGroup = new MenuItemGroup {
            Priority =
                1,
            ItemCommands =
                new[] {
                    mRestoreDeletedObjectsCommand,
                    mViewVersionsCommand,
                    mGetDownloadLinkCommand
                }
        };

        #endregion

        mInitialized =
            true;
    }

    private void ShowPublicLinkUI(
        IProject project,
        string fileSystemNodeID) {
        mPublicLinkUIService.ShowPublicLinkUI(
            new AmazonPublicLinkRetrievalConfiguration {
                FileSystemNodeID = fileSystemNodeID,
                Project = project
            });
    }

    private void ShowFileVersioningUI(
        IProject project,
        string fileSystemNodeID) {
        mFileVersioningUIService.ShowFileVersioningUI(
            new AmazonFileVersioningUIConfiguration {
                FileSystemNodeID = fileSystemNodeID,
                Project = project
            });
    }

    #endregion

    #region Implementation of IFileSystemContextMenuServiceProvider

    public MenuItemGroup[] GetContextMenuItemGroupsForNodes(string[] fileSystemNodeIDs) {
        // Lazy setup on the first request, so the commands exist before their flags are assigned
        // below.
        if (!mInitialized) {
            Initialize();
        }

        // An empty selection returns no groups before any provider lookup, so fileSystemNodeIDs[0]
        // below always exists.
        if (fileSystemNodeIDs.Length == 0) {
            return new MenuItemGroup[0];
        }

        // Only the first node's object name is read; the two single-selection commands depend on
        // it.
        var objectName =
            mFileSystemProvider.GetObjectName(
                fileSystemNodeIDs[0]);

        // Shown only for exactly one selected live file. For example, two selected files or a
        // single delete marker hide it.
        mGetDownloadLinkCommand.IsVisible
            =
            mGetDownloadLinkCommand.IsEnabled
                =
                fileSystemNodeIDs.Length == 1
                && objectName.Type == AmazonFileSystemObjectType.File
                && !objectName.IsDeleteMarker;

        // Adds two conditions to the download-link test: the file is not deleted, and its parent
        // bucket's versioning status is not Off. Because && short-circuits, the bucket versioning
        // query runs only after the cheaper checks pass.
        mViewVersionsCommand.IsVisible
            = mViewVersionsCommand.IsEnabled
                =
                fileSystemNodeIDs.Length == 1
                && objectName.Type == AmazonFileSystemObjectType.File
                && !objectName.IsDeleted
                && !objectName.IsDeleteMarker
                &&
                mFileVersioningService.GetBucketVersioning(
                        mFileSystemProvider.Project,
                        mFileSystemProvider.GetParentBucketID(
                            fileSystemNodeIDs[0]),
                        true)
                    .Status !=
                AmazonBucketVersioningStatus.Off;

        // Shown when every selected node is deleted and none is a delete marker; a multi-node
        // selection qualifies.
        mRestoreDeletedObjectsCommand.IsVisible
            = mRestoreDeletedObjectsCommand.IsEnabled
                = fileSystemNodeIDs.Length != 0
                  && fileSystemNodeIDs.All(IsItemDeleted);

        return new[] {
            mMenuItemGroup
        };
    }

    private void GetDownloadLink_Executed(
        object sender,
        MenuItemCommandExecutedEventArgs e) {
        // The DataContext is read from the command that raised the event; it carries the project
        // and the selected node IDs.
        var context =
            (FileSystemContextMenuCommandDataContext) ((MenuItemCommand) sender).DataContext;

        // Only the first ID is used, matching the single-node condition under which this command
        // is enabled.
        ShowPublicLinkUI(
            context.Project,
            context.FileNodeIDs[0]);
    }

    private void ViewVersions_Executed(
        object sender,
        MenuItemCommandExecutedEventArgs e) {
        var context =
            (FileSystemContextMenuCommandDataContext) ((MenuItemCommand) sender).DataContext;

        ShowFileVersioningUI(
            context.Project,
            context.FileNodeIDs[0]);
    }

    private void RestoreDeletedObjects_Executed(
        object sender,
        MenuItemCommandExecutedEventArgs e) {
        var context =
            (FileSystemContextMenuCommandDataContext) ((MenuItemCommand) sender).DataContext;

        // Unlike the other handlers, this one passes the whole selection on.
        mFileVersioningUIService.ShowRestoreDeletedFilesUI(
            new AmazonRestoreDeletedFilesUIConfiguration {
                Project = context.Project,
                FileSystemNodeIDs = context.FileNodeIDs
            });
    }

    /// <summary>
    /// A node counts as restorable when its object is flagged deleted and is not itself a delete
    /// marker.
    /// </summary>
    private bool IsItemDeleted(string fileSystemNodeID) {
        var objectName =
            mFileSystemProvider.GetObjectName(
                fileSystemNodeID);

        return
            objectName.IsDeleted
            && !objectName.IsDeleteMarker;
    }

    #endregion
}

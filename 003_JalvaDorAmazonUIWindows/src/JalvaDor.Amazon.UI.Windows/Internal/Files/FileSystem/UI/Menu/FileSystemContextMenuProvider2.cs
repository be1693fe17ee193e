/*
 * Serves one Amazon context-menu group for a file system view, with new-folder, copy,
 * get-public-link and delete commands. The first call to GetContextMenuItemGroupsForNodes creates
 * the commands and the group. Every later call reuses those same objects and only changes their
 * visibility, enablement and delete text to fit the selection. Each command's Executed handler
 * reads the clicked nodes from the sender's DataContext and passes the work to imported services.
 * The handlers also use the bound FileSystemUI for the owner window, provider, refresh and
 * clipboard, so FileSystemUI(IFileSystemUI) must be called before a menu is requested or a command
 * runs.
 */
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.PublicLink;
using JalvaDor.Amazon.Contracts.PublicLink.UI;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UI;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Windows.Contracts.UI.Files.FileOperations;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows;
using JalvaDor.Contracts.Shell.Clipboard;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Projects;

/// <summary>
/// A Amazon-specific implementation of the <see cref="IFileSystemContextMenuServiceProvider"/> interface.
/// </summary>
internal sealed class FileSystemContextMenuProvider2 : IFileSystemContextMenuServiceProvider
{
    #region Fields

    /// <summary>
    /// Read through FileSystemUI() at execution time, so rebinding the instance later changes which
    /// UI every handler acts on.
    /// </summary>
    private IFileSystemUI _fileSystemUI;
    private MenuItemCommand _openGetPublicLinkCommand;
    private MenuItemCommand _deleteCommand;
    private MenuItemCommand _folderCreationCommand;
    private MenuItemCommand _copyToCommand;
    private MenuItemGroup _commandGroup;
    /// <summary>
    /// Lazy-initialization flag: false until Initialize has built the commands. It does not control
    /// whether menu items are enabled.
    /// </summary>
    private bool _isEnabled;

    /// <summary>
    /// MEF imports; they stay null until the composition service satisfies this instance's imports.
    /// </summary>
    [Import]
    private IFileBulkOperationsUIService _fileBulkOperationsUIService = null;
    [Import]
    private IFileBulkOperationsService _fileBulkOperationsService = null;
    [Import]
    private IAmazonPublicLinkUIService _amazonGetPublicLinkUIService = null;
    [Import]
    private Lazy<IFileSystemMonitoringService> _lazyFileSystemMonitoringService = null;
    [Import]
    private IFileOperationsUIControlService _fileDeletionUIService = null;

    #endregion

    #region Methods

    /// <summary>
    /// Gets the file system UI.
    /// </summary>
    public IFileSystemUI FileSystemUI()
    {
        return _fileSystemUI;
    }

    /// <summary>
    /// Sets the file system UI.
    /// </summary>
    public void FileSystemUI(IFileSystemUI fileSystemUI)
    {
        if (_fileSystemUI == fileSystemUI)
            return;

        _fileSystemUI = fileSystemUI;
    }

    /// <summary>
    /// Builds the command objects and the group once. The same instances are mutated on every menu
    /// request afterwards, so per-selection state is always overwritten, never rebuilt.
    /// </summary>
    void Initialize()
    {
        _folderCreationCommand = new MenuItemCommand()
        {
            Text = FileSystemLocalizedResources.Texts.CommandText_FileOperations_NewFolder,
        };
        _folderCreationCommand.Executed += OnNewCloudFolderCommandExecuted;

        // No Text is set here because GetContextMenuItemGroupsForNodes picks the single- or
        // multi-object delete text on each request.
        _deleteCommand = new MenuItemCommand()
        {
            KeyGesture = new KeyGestureInfo
            {
                Key = "Del",
                Modifiers = ModifierKeysInfo.None
            }
        };
        _deleteCommand.Executed += DeleteCommandExecuted;

        // Copies to the clipboard with Ctrl+L as the main gesture and Ctrl+F8 as the alternative.
        _copyToCommand = new MenuItemCommand()
        {
            Text = FileSystemLocalizedResources.Texts.CommandText_FileOperations_Copy,
            KeyGesture = new KeyGestureInfo
            {
                Key = "L",
                Modifiers = ModifierKeysInfo.Control
            },
            AlternativeKeyGestures = new KeyGestureInfo[]
            {
                new KeyGestureInfo
                {
                    Key  = "F8",
                    Modifiers = ModifierKeysInfo.Control
                }
            }
        };
        _copyToCommand.Executed += OnCopyToCloudfileCommandExecuted;

        _openGetPublicLinkCommand = new MenuItemCommand()
        {
            Text = AmazonUILocalizedResources.Texts.CommandText_GetPublicLink
        };
        _openGetPublicLinkCommand.Executed += OnGetPublicLinkCommandExecuted;

        // Holds all four commands; hidden commands stay in the array and are controlled only
        // through IsVisible.
        _commandGroup = new MenuItemGroup()
        {
            Priority = 1,
            ItemCommands = new MenuItemCommand[] { _folderCreationCommand, _copyToCommand, _openGetPublicLinkCommand, _deleteCommand }
        };

        _isEnabled = true;
    }

    /// <summary>
    /// Gets the owner window for sub-UIs.
    /// </summary>
    /// <returns>The visible owner window, or <c>null</c>.</returns>
    private Window GetOwnerWindow()
    {
        // The cast throws if Surface is not a DependencyObject. GetWindow yields null when the
        // surface is not hosted in a window.
        var window = Window.GetWindow((DependencyObject)FileSystemUI().Surface);
        // A hidden window is dropped so dialogs are never owned by an invisible window; callers
        // then pass a null owner.
        if (window != null && !window.IsVisible)
            window = null;
        return window;
    }

    /// <summary>
    /// Opens the public-link UI for a single node, owned by the visible owner window if there is
    /// one.
    /// </summary>
    private void ShowFilePreview(IProject project, string fileNodeID)
    {
        _amazonGetPublicLinkUIService.ShowPublicLinkUI(
            new AmazonPublicLinkRetrievalConfiguration
            {
                FileSystemNodeID = fileNodeID,
                Project = project,
                DialogOwner = GetOwnerWindow()
            });
    }

    #endregion

    #region IFileSystemContextMenuServiceProvider Members

    public MenuItemGroup[] GetContextMenuItemGroupsForNodes(string[] fileNodeIDs)
    {
        // Init Commands
        if (!_isEnabled)
        {
            Initialize();
        }

        // Get Amazon objects names.
        var provider = (IAmazonFileSystemProvider)FileSystemUI().FileSystemProvider;
        // Only the first node is inspected, so an empty array throws here. With several nodes the
        // length checks below hide the single-node commands whatever the first node is.
        var objectName = provider.GetObjectName(fileNodeIDs[0]);

        // Example: one node that is not a delete marker makes the link command visible and
        // enabled; a selection of two nodes hides it.
        _openGetPublicLinkCommand.IsVisible = _openGetPublicLinkCommand.IsEnabled = fileNodeIDs.Length == 1 && !objectName.IsDeleteMarker;
        _deleteCommand.Text = fileNodeIDs.Length == 1 ? JalvaDor.UI.Windows.Internal.Files.FileSystem.LocalizedResources.Texts.CommandText_Delete : JalvaDor.UI.Windows.Internal.Files.FileSystem.LocalizedResources.Texts.CommandText_DeleteMultipleObjects;

        // New folder also requires the node not to be the latest version. For example, a single
        // non-marker node whose IsLatestVersion is true hides this command.
        _folderCreationCommand.IsVisible = _folderCreationCommand.IsEnabled = fileNodeIDs.Length == 1 && !objectName.IsDeleteMarker && !objectName.IsLatestVersion;

        _copyToCommand.IsVisible = _copyToCommand.IsEnabled = fileNodeIDs.Length == 1 && !objectName.IsDeleteMarker;
        return new MenuItemGroup[] { _commandGroup };
    }

    private void OnGetPublicLinkCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        // Relies on the menu infrastructure having set a FileSystemContextMenuCommandDataContext;
        // only the first node ID is used.
        var commandDataContext = (FileSystemContextMenuCommandDataContext)((MenuItemCommand)sender).DataContext;
        ShowFilePreview(commandDataContext.Project, commandDataContext.FileNodeIDs[0]);
    }

    private void DeleteCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        var commandDataContext = (FileSystemContextMenuCommandDataContext)((MenuItemCommand)sender).DataContext;
        var p = new DeleteUIParameters()
        {
            Project = commandDataContext.Project,
            ServiceName = commandDataContext.ServiceName,
            FileNodeIDs = commandDataContext.FileNodeIDs,
            Owner = GetOwnerWindow(),
            ConfirmationTextOverride = commandDataContext.FileNodeIDs.Length == 1 ? JalvaDor.UI.Windows.Internal.Files.FileSystem.LocalizedResources.Texts.Message_ConfirmObjectDeletion : LocalizedResources.Texts.Delete_cloudFolderObjects_Message,
            CompletionDelegate = OnDeleteCompleted
        };
        p.Annotations["UI_Source"] = true;
        _fileDeletionUIService.ShowDeleteUI(p);
    }

    /// <summary>
    /// The view is refreshed only after a successful delete; failed or cancelled deletes leave it
    /// unchanged.
    /// </summary>
    private void OnDeleteCompleted(DeleteCompletionArguments arguments)
    {
        if (arguments.Succeeded)
            FileSystemUI().Refresh();
    }

    private void OnNewCloudFolderCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        var commandDataContext = (FileSystemContextMenuCommandDataContext)((MenuItemCommand)sender).DataContext;
        var provider = (IAmazonFileSystemProvider)FileSystemUI().FileSystemProvider;
        var project = provider.Project;
        var serviceName = provider.ServiceName;
        var fileNodeID = commandDataContext.FileNodeIDs[0];
        // The provider's versionless ID is used when it returns one; on null the clicked ID is
        // kept.
        fileNodeID = provider.GetVersionlessNodeID(fileNodeID) ?? fileNodeID;

        // Source and target are the same project, service and node. The directory is created
        // relative to that node through a one-item bulk operation.
        var p = new FileBulkOperationParameters()
        {
            OperationType = FileBulkOperationType.CreateDirectory,
            SourceProject = project,
            SourceServiceName = serviceName,
            TargetProject = project,
            TargetServiceName = serviceName,
            OperationItems = new FileOperationParameters[1] {
                new FileOperationParameters {
                    Mode = FileOperationMode.Single,
                    OperationType = FileOperationType.CreateDirectory,
                    SourceLocation = new FileOperationLocation { Project = project, ServiceName = serviceName, FileSystemNodeID = fileNodeID },
                    TargetLocation = new FileOperationLocation { Project = project, ServiceName = serviceName, FileSystemNodeID = fileNodeID }
                }
            }
        };

        p.Annotations.SetAnnotation("OperationSource", "ContextMenu");
        p.OperationItems[0].Annotations["UI_Source"] = true;
        var foldercreationoperationAgent = _fileBulkOperationsService.GetBulkOperationAgent(p);
        // Subscribed before Start so a completion raised during Start is not missed.
        foldercreationoperationAgent.Stopped += (s, a) =>
        {
            if (a.Reason == FileBulkOperationStopReason.Completed)
            {
                // Blocks the thread raising Stopped for the monitoring threshold, then announces
                // that the node's contents changed so views can reload.
                Thread.Sleep(DateTimeConstants.MonitoringAgentTimeSpanThreshold);
                _lazyFileSystemMonitoringService.Value.RaiseFileSystemNodeChangeEvent(new FileSystemNodeChangedEventArgs { Project = p.SourceProject, FileNodeID = fileNodeID, ChangeType = FileSystemNodeChangeType.ContainerContentsChanged });
            }
        };
        var owner = GetOwnerWindow();
        // The returned UI is cast to Window, so a UI service returning anything else throws here.
        var fileBulkOperationUI = (Window)_fileBulkOperationsUIService.GetBulkOperationUI(foldercreationoperationAgent);
        fileBulkOperationUI.Owner = owner;
        foldercreationoperationAgent.Start();
        // The window is shown only if the operation is still running after Start; an operation
        // that already finished gets no window.
        if (foldercreationoperationAgent.IsRunning)
        {
            // Show or Activate can throw InvalidOperationException; it is ignored so the operation
            // continues without its window.
            try
            {
                fileBulkOperationUI.Show();
                fileBulkOperationUI.Activate();
            }
            catch (System.InvalidOperationException)
            {/* Do nothing. */}
        }
    }

    /// <summary>
    /// The cast requires the UI to implement IClipboardSupportAgent. The copy uses the UI's own
    /// state, not the node IDs in the command's DataContext.
    /// </summary>
    private void OnCopyToCloudfileCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        ((IClipboardSupportAgent)FileSystemUI()).CopyToClipboard();
    }

    #endregion
}

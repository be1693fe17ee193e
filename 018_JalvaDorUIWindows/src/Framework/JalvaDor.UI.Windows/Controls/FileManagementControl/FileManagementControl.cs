/*
 * Hosts one or two file-browser panels side by side with a shared command bar, keeps the buttons,
 * properties editor and panel highlights in step with whichever panel is selected, and persists
 * view mode, panel mode and splitter position through the shell settings service. WireUpPanels
 * must run first: it creates the custom toolbar collection, satisfies the panels' imports,
 * initializes them and subscribes to their events. Selection changes go through RequestUpdate,
 * which sets pending flags and either processes them at once or leaves them for the 100 ms timer.
 * Copy, move, duplicate, upload and download all start from the selected panel, with the other
 * panel as the target in two-panel mode. Column widths are parsed from settings, applied and then
 * turned into star weights through deferred Render-priority callbacks.
 */
#nullable disable
namespace Dialogs;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations.UI;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.Actions;
using JalvaDor.Contracts.Shell.Settings;
using JalvaDor.UI.Windows.Files.FileSystem;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Images;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.Windows.Contracts.UI.Files;
using JalvaDor.Windows.Contracts.UI.Files.FileOperations;
using JalvaDor.Windows.Contracts.UI.Images;
using JalvaDor.Windows.Contracts.UI.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

internal sealed partial class FileManagementControl : UserControl, IFileManagementUI, IDisposable
{
    /// <summary>
    /// A fresh GUID per instance, so the properties service keeps this control's left-panel editing
    /// context apart from the right one and from any other instance.
    /// </summary>
    private readonly string leftPropertiesKey = Guid.NewGuid().ToString();
    private readonly string rightPropertiesKey = Guid.NewGuid().ToString();
    [Import]
    private IShellService shellService;
    /// <summary>
    /// Fires every 100 ms while the control is loaded and flushes whatever RequestUpdate left
    /// pending.
    /// </summary>
    private DispatcherTimer updateTimer;
    [Import]
    private IImageSourceFactory imageSourceFactory;
    private string settingsPrefix;
    [Import]
    private IShellSettingsService settingsService;
    [Import]
    private IFileSystemPropertiesService propertiesService;
    /// <summary>
    /// Bit flags for deferred work: Filesystem means command states need recomputing, Collection
    /// means the properties editor needs refreshing.
    /// </summary>
    private FileManagementControl.PendingUpdateFlags pendingUpdates;
    /// <summary>
    /// Environment.TickCount at the last ProcessPendingUpdates run, used by RequestUpdate to
    /// throttle updates to one per 100 ms.
    /// </summary>
    private int lastUpdateTick;
    [Import]
    private IFileSystemContextInfoProviderService contextInfoProviderService;
    /// <summary>
    /// Set only when the matching panel's file system provider changes; until then it is null and
    /// UpdateCommandStates returns without touching the buttons.
    /// </summary>
    private IFileSystemContextInfoProvider leftContextInfoProvider;
    private IFileSystemContextInfoProvider rightContextInfoProvider;
    [Import]
    private IComponentCompositionService compositionService;
    [Import]
    private Lazy<IFileSystemRecentLocationsService> recentLocationsService;
    [Import]
    private Lazy<IFileBulkOperationsUIService> bulkOperationsUIService;
    [Import]
    private Lazy<IFileOperationsUIControlService> fileOperationsUIControlService;
    [Import]
    private Lazy<ILocalFileSystemService> localFileSystemService;
    [Import]
    private Lazy<IFocusManager> focusManager;
    private IFileManagementPanelUI selectedPanel;
    /// <summary>
    /// Stays null until WireUpPanels assigns an empty collection; OnApplyTemplate and
    /// RebuildCustomToolbar read it, so the template must not be applied before WireUpPanels.
    /// </summary>
    private ObservableCollection<UIAction> customToolbarActions;
    private FileSystemViewMode viewMode;
    private FileManagementUIMode mode;
    /// <summary>
    /// A saved splitter percentage that could not be applied because the control was not loaded
    /// yet; OnRootGridSizeChanged applies it once and clears it.
    /// </summary>
    private double? pendingLeftWidthPercent;
    /// <summary>
    /// True while a StabilizeColumnWidths call is queued, so repeated size changes queue only one
    /// callback.
    /// </summary>
    private bool isWidthUpdatePending;
    private Window ownerWindow;
    /// <summary>
    /// Whether a panel was active when the owner window lost activation, so reactivation restores
    /// that state and does not force it.
    /// </summary>
    private bool wasPanelActive;
    private bool isPanelActive;
    /// <summary>
    /// One history per column, passed each measured width before StabilizeColumnWidths rewrites the
    /// column, and ticked on every shell idle.
    /// </summary>
    private FileManagementControl.WidthHistory leftWidthHistory = new FileManagementControl.WidthHistory();
    private FileManagementControl.WidthHistory rightWidthHistory = new FileManagementControl.WidthHistory();

    /// <summary>
    /// Registers a class-wide handler that runs for every TabItem in the application, not only
    /// those near this control.
    /// </summary>
    static FileManagementControl() => EventManager.RegisterClassHandler(typeof(TabItem), UIElement.PreviewGotKeyboardFocusEvent, (Delegate) new KeyboardFocusChangedEventHandler(FileManagementControl.OnTabItemPreviewGotKeyboardFocus));

    public FileManagementControl()
    {
        this.InitializeComponent();
        // 100 ms at Render priority, bound to the creating thread's dispatcher, so ticks run on
        // the UI thread alongside layout.
        this.updateTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100.0), DispatcherPriority.Render, new EventHandler(this.OnUpdateTimerTick), Dispatcher.CurrentDispatcher);
        // Listens for the focus-lock routed event from any descendant; the handler itself filters
        // for the two panels.
        this.AddHandler(JalvaDor.UI.Windows.Presentation.Input.FocusRetainer.IsFocusLockedWithinChangedEvent, (Delegate) new RoutedEventHandler(this.OnFocusLockedWithinChanged));
        this.Loaded += new RoutedEventHandler(this.OnLoaded);
        this.Unloaded += new RoutedEventHandler(this.OnUnloaded);
    }

    /// <summary>
    /// In a preview event Keyboard.FocusedElement still holds the old element, so the reference
    /// check passes only while focus is still moving to the tab. If the tab's TabControl contains
    /// this control anywhere in its visual tree, the tab is selected and laid out synchronously, so
    /// its content exists before focus arrives.
    /// </summary>
    private static void OnTabItemPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (!(e.OriginalSource is TabItem originalSource))
            return;
        if (object.ReferenceEquals((object) e.OldFocus, (object) Keyboard.FocusedElement) && ItemsControl.ItemsControlFromItemContainer((DependencyObject) originalSource) is TabControl parent && JalvaDor.UI.Windows.Presentation.Utilities.VisualTreeUtilities.GetVisualChild<FileManagementControl>((DependencyObject) parent) != null)
        {
            originalSource.SetCurrentValue(TabItem.IsSelectedProperty, (object) true);
            parent.UpdateLayout();
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The window is captured here rather than in the constructor because a control has no
        // owner window until it is in a loaded visual tree.
        this.ownerWindow = Window.GetWindow((DependencyObject) this);
        this.ownerWindow.Deactivated += new EventHandler(this.OnWindowDeactivated);
        this.ownerWindow.Activated += new EventHandler(this.OnWindowActivated);
        this.updateTimer.Start();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Runs while SelectedPanel still points at the active panel, so the properties entry for
        // the right key is cleared.
        this.ClearPropertiesEditor();
        this.ownerWindow.Deactivated -= new EventHandler(this.OnWindowDeactivated);
        this.ownerWindow.Activated -= new EventHandler(this.OnWindowActivated);
        this.updateTimer.Stop();
        // Clears PanelActive on both file system UIs so nothing stays marked active after the
        // control leaves the tree.
        this.SetPanelActive(false);
    }

    private void OnWindowActivated(object sender, EventArgs e)
    {
        if (!this.wasPanelActive)
            return;
        this.SetPanelActive(true);
    }

    private void OnWindowDeactivated(object sender, EventArgs e)
    {
        // Records the state before it is cleared, so OnWindowActivated can tell whether to turn it
        // back on.
        this.wasPanelActive = this.IsPanelActive();
        this.SetPanelActive(false);
    }

    /// <summary>
    /// The clear targets the key of the selected panel; anything other than the left panel, null
    /// included, maps to the right key.
    /// </summary>
    private void ClearPropertiesEditor() => this.propertiesService.Clear((object) this.SelectedPanel == (object) this.leftPanel ? this.leftPropertiesKey : this.rightPropertiesKey, true, 500);

    public void Dispose()
    {
        // Null checks let Dispose run even when imports were never satisfied or WireUpPanels never
        // subscribed to Idle.
        if (this.shellService != null)
            this.shellService.Idle -= new EventHandler(this.OnShellIdle);
        if (this.leftPanel != null)
            this.leftPanel.Dispose();
        if (this.rightPanel == null)
            return;
        this.rightPanel.Dispose();
    }

    private void OnUpdateTimerTick(object sender, EventArgs e)
    {
        // Most ticks find nothing pending and return here at once.
        if (this.pendingUpdates == FileManagementControl.PendingUpdateFlags.None)
            return;
        this.ProcessPendingUpdates();
    }

    void IFileManagementUI.Focus()
    {
        // With no panel selected yet, focus defaults to the left panel so SetPanelActive and the
        // focus call have a target.
        if (this.SelectedPanel == null)
            this.SelectedPanel = (IFileManagementPanelUI) this.leftPanel;
        this.SetPanelActive(true);
        this.SelectedPanel.FileSystemUI.Focus();
    }

    /// <summary>
    /// Each command has a text button and an icon-only button, and both get the same image from the
    /// shared factory.
    /// </summary>
    private void UpdateButtonImages()
    {
        AttachedImage.SetImage((DependencyObject) this.copyLeftButton, this.imageSourceFactory.GetImageSource((object) Icons.Download()));
        AttachedImage.SetImage((DependencyObject) this.copyLeftIconButton, this.imageSourceFactory.GetImageSource((object) Icons.Download()));
        AttachedImage.SetImage((DependencyObject) this.uploadFileButton, this.imageSourceFactory.GetImageSource((object) Icons.UploadFile()));
        AttachedImage.SetImage((DependencyObject) this.uploadFileIconButton, this.imageSourceFactory.GetImageSource((object) Icons.UploadFile()));
        AttachedImage.SetImage((DependencyObject) this.uploadFolderButton, this.imageSourceFactory.GetImageSource((object) Icons.UploadFolder()));
        AttachedImage.SetImage((DependencyObject) this.uploadFolderIconButton, this.imageSourceFactory.GetImageSource((object) Icons.UploadFolder()));
        AttachedImage.SetImage((DependencyObject) this.renameButton, this.imageSourceFactory.GetImageSource((object) Icons.Rename()));
        AttachedImage.SetImage((DependencyObject) this.renameIconButton, this.imageSourceFactory.GetImageSource((object) Icons.Rename()));
        AttachedImage.SetImage((DependencyObject) this.deleteButton, this.imageSourceFactory.GetImageSource((object) Icons.Delete()));
        AttachedImage.SetImage((DependencyObject) this.deleteIconButton, this.imageSourceFactory.GetImageSource((object) Icons.Delete()));
        AttachedImage.SetImage((DependencyObject) this.createFolderButton, this.imageSourceFactory.GetImageSource((object) Icons.CreateFolder()));
        AttachedImage.SetImage((DependencyObject) this.createFolderIconButton, this.imageSourceFactory.GetImageSource((object) Icons.CreateFolder()));
    }

    public void WireUpPanels()
    {
        // Order matters: imports are satisfied before Initialize, and Initialize runs before the
        // handlers below reach into GetWindowsFileSystemUI.
        this.shellService.Idle += new EventHandler(this.OnShellIdle);
        this.UpdateButtonImages();
        // Creates the toolbar collection that OnApplyTemplate subscribes to and
        // RebuildCustomToolbar iterates.
        this.SetCustomToolbarActions(new ObservableCollection<UIAction>());
        this.compositionService.SatisfyImportsOnce((object) this.leftPanel);
        this.compositionService.SatisfyImportsOnce((object) this.rightPanel);
        this.leftPanel.Initialize();
        this.rightPanel.Initialize();
        this.leftPanel.PanelSelectionChanged += new EventHandler(this.OnLeftPanelSelectionChanged);
        this.rightPanel.PanelSelectionChanged += new EventHandler(this.OnRightPanelSelectionChanged);
        this.leftPanel.GetWindowsFileSystemUI().FileSystemProviderChanged += new EventHandler(this.OnLeftProviderChanged);
        this.rightPanel.GetWindowsFileSystemUI().FileSystemProviderChanged += new EventHandler(this.OnRightProviderChanged);
        this.leftPanel.GetWindowsFileSystemUI().CurrentLocationChanged += new EventHandler<FileSystemUICurrentLocationChangedEventArgs>(this.OnLeftLocationChanged);
        this.rightPanel.GetWindowsFileSystemUI().CurrentLocationChanged += new EventHandler<FileSystemUICurrentLocationChangedEventArgs>(this.OnRightLocationChanged);
        this.leftPanel.GetWindowsFileSystemUI().SelectionChanged += new EventHandler(this.OnLeftSelectionChanged);
        this.rightPanel.GetWindowsFileSystemUI().SelectionChanged += new EventHandler(this.OnRightSelectionChanged);
        this.leftPanel.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(this.OnLeftFocusWithinChanged);
        this.rightPanel.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(this.OnRightFocusWithinChanged);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Builds the buttons for the current actions first, then watches the collection so later
        // adds and removals rebuild the toolbar.
        this.RebuildCustomToolbar();
        this.CustomToolbarActions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnCustomToolbarActionsChanged);
    }

    public string SettingsPrefix
    {
        get => this.settingsPrefix;
        // Setting the same prefix again is a no-op; a new prefix reloads view mode and panel mode
        // for it.
        set
        {
            if (this.settingsPrefix == value)
                return;
            this.settingsPrefix = value;
            this.LoadSettings();
        }
    }

    /// <summary>
    /// The full key joins SettingsPrefix and name through a format resource, so each prefix keeps
    /// its own values under the same names.
    /// </summary>
    public string ReadSetting(string name) => this.settingsService.GetValue(string.Format(ResourceStrings.GetString(1711085744), (object) this.SettingsPrefix, (object) name));

    public void WriteSetting(string name, string value) => this.settingsService.SetValue(string.Format(ResourceStrings.GetString(1711085744), (object) this.SettingsPrefix, (object) name), value);

    /// <summary>
    /// Each value is read from the prefixed key first; if that is missing, a global key is tried
    /// and copied into the prefixed key, so the next load finds it there. Missing or unparsable
    /// values fall back to Details view and single-panel mode.
    /// </summary>
    private void LoadSettings()
    {
        FileSystemViewMode viewMode = FileSystemViewMode.Details;
        string str1;
        if ((str1 = this.ReadSetting(ResourceStrings.GetString(1711085902))) == null)
        {
            str1 = this.settingsService.GetValue(ResourceStrings.GetString(1711085919));
            if (str1 != null)
                this.WriteSetting(ResourceStrings.GetString(1711085902), str1);
        }
        FileSystemViewMode parsedViewMode;
        // Enum.TryParse also accepts numeric strings, so a stored number maps to its enum value
        // rather than to the default.
        if (str1 != null && Enum.TryParse<FileSystemViewMode>(str1, out parsedViewMode))
            viewMode = parsedViewMode;
        // SetViewMode writes the value back under the prefixed key, so even the default becomes
        // persisted.
        this.SetViewMode(viewMode);
        FileManagementUIMode fileManagementUiMode = FileManagementUIMode.SinglePanel;
        string str2;
        if ((str2 = this.ReadSetting(ResourceStrings.GetString(1711085950))) == null)
        {
            str2 = this.settingsService.GetValue(ResourceStrings.GetString(1711085835));
            if (str2 != null)
                this.WriteSetting(ResourceStrings.GetString(1711085950), str2);
        }
        FileManagementUIMode parsedMode;
        if (str2 != null && Enum.TryParse<FileManagementUIMode>(str2, out parsedMode))
            fileManagementUiMode = parsedMode;
        // Assigned through the property, so the column layout, mode icon and command states are
        // applied and the mode is saved.
        this.Mode = fileManagementUiMode;
    }

    /// <summary>
    /// Clears the Collection flag first, so a pending timer tick does not refresh the editor again
    /// for the same change. SelectedPanel is cast to the concrete panel type and must be set.
    /// </summary>
    public void UpdatePropertiesEditor()
    {
        this.ClearPendingUpdate(FileManagementControl.PendingUpdateFlags.Collection);
        this.EditPanelProperties((FileManagementPanel) this.SelectedPanel);
    }

    private void RefreshPropertiesEditor()
    {
        this.ClearPendingUpdate(FileManagementControl.PendingUpdateFlags.Collection);
        // Deferred with BeginInvoke, so the editor refresh runs after the current selection-change
        // handling has finished.
        this.Dispatcher.BeginInvoke((Delegate) new Action(this.UpdatePropertiesEditorDeferred), Array.Empty<object>());
    }

    /// <summary>
    /// Removes only the given bits; for example, pending Filesystem|Collection with Collection
    /// cleared leaves Filesystem.
    /// </summary>
    private void ClearPendingUpdate(FileManagementControl.PendingUpdateFlags flags) => this.pendingUpdates &= ~flags;

    /// <summary>
    /// Marks both kinds of work pending, then processes at once only if 100 ms have passed since
    /// the last run. For example, a run at tick 1000 and a request at 1050 gives 50 &lt; 100, so
    /// the work waits for the next timer tick.
    /// </summary>
    private void RequestUpdate()
    {
        this.pendingUpdates = FileManagementControl.PendingUpdateFlags.Filesystem | FileManagementControl.PendingUpdateFlags.Collection;
        if (Environment.TickCount - this.lastUpdateTick < 100)
            return;
        this.ProcessPendingUpdates();
    }

    /// <summary>
    /// Each branch clears its own flag as it runs; the final reset and the new timestamp then start
    /// the next 100 ms throttle window.
    /// </summary>
    private void ProcessPendingUpdates()
    {
        if ((this.pendingUpdates & FileManagementControl.PendingUpdateFlags.Filesystem) == FileManagementControl.PendingUpdateFlags.Filesystem)
            this.UpdateCommandStates();
        if ((this.pendingUpdates & FileManagementControl.PendingUpdateFlags.Collection) == FileManagementControl.PendingUpdateFlags.Collection)
            this.RefreshPropertiesEditor();
        this.pendingUpdates = FileManagementControl.PendingUpdateFlags.None;
        this.lastUpdateTick = Environment.TickCount;
    }

    private void OnLeftSelectionChanged(object sender, EventArgs e)
    {
        // The update is requested for every selection change, but the event is raised only when
        // the left panel is the selected one, so listeners see only the active panel's selection.
        this.RequestUpdate();
        if (!this.leftPanel.IsPanelSelected)
            return;
        this.RaiseFileNodeSelectionChanged();
    }

    /// <summary>
    /// With nothing selected the properties view is cleared; otherwise the selected node IDs are
    /// sent with the panel's project, service name and per-panel key, so the two panels edit
    /// independently.
    /// </summary>
    private void EditPanelProperties(FileManagementPanel panel)
    {
        string[] selectedNodeIds = panel.GetWindowsFileSystemUI().SelectedNodeIDs;
        string k = object.ReferenceEquals((object) panel, (object) this.leftPanel) ? this.leftPropertiesKey : this.rightPropertiesKey;
        switch (selectedNodeIds.Length)
        {
            case 0:
                this.propertiesService.Clear((string) null, false, 500);
                break;
            default:
                IFileSystemProvider fileSystemProvider = panel.GetWindowsFileSystemUI().FileSystemProvider;
                this.propertiesService.EditProperties(fileSystemProvider.Project, fileSystemProvider.ServiceName, selectedNodeIds, k);
                break;
        }
    }

    private void OnRightSelectionChanged(object sender, EventArgs e)
    {
        this.RequestUpdate();
        if (!this.rightPanel.IsPanelSelected)
            return;
        this.RaiseFileNodeSelectionChanged();
    }

    /// <summary>
    /// A provider change refreshes the context-info provider that UpdateCommandStates and
    /// UpdateCreateFolderButton rely on. A change on the left also makes the left panel the
    /// selected one.
    /// </summary>
    private void OnLeftProviderChanged(object sender, EventArgs e)
    {
        IFileSystemProvider fileSystemProvider = this.leftPanel.GetWindowsFileSystemUI().FileSystemProvider;
        this.leftContextInfoProvider = this.contextInfoProviderService.GetProvider(fileSystemProvider.Project, fileSystemProvider.ServiceName);
        this.SelectedPanel = (IFileManagementPanelUI) this.leftPanel;
        this.UpdateCommandStates();
    }

    /// <summary>
    /// Unlike the left side, a provider change here leaves the selected panel unchanged.
    /// </summary>
    private void OnRightProviderChanged(object sender, EventArgs e)
    {
        IFileSystemProvider fileSystemProvider = this.rightPanel.GetWindowsFileSystemUI().FileSystemProvider;
        this.rightContextInfoProvider = this.contextInfoProviderService.GetProvider(fileSystemProvider.Project, fileSystemProvider.ServiceName);
        this.UpdateCommandStates();
    }

    private void OnLeftLocationChanged(object sender, FileSystemUICurrentLocationChangedEventArgs e) => this.UpdateCommandStates();

    private void OnRightLocationChanged(object sender, FileSystemUICurrentLocationChangedEventArgs e) => this.UpdateCommandStates();

    /// <summary>
    /// A panel gaining or losing keyboard focus changes whether its border is drawn highlighted.
    /// </summary>
    private void OnLeftFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e) => this.UpdatePanelBorderStyles();

    private void OnRightFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e) => this.UpdatePanelBorderStyles();

    private void OnFocusLockedWithinChanged(object sender, RoutedEventArgs e)
    {
        // The routed event bubbles up from any descendant, so only changes raised by the panels
        // themselves are acted on.
        if (!object.ReferenceEquals(e.OriginalSource, (object) this.leftPanel) && !object.ReferenceEquals(e.OriginalSource, (object) this.rightPanel))
            return;
        this.UpdatePanelBorderStyles();
    }

    /// <summary>
    /// Clears the Filesystem flag, then derives button states from the selected panel (state1 to
    /// state3) and the other panel (state4 and state5). If either UI, either context provider or
    /// either current location is missing, it returns and the buttons keep their earlier states.
    /// </summary>
    private void UpdateCommandStates()
    {
        this.ClearPendingUpdate(FileManagementControl.PendingUpdateFlags.Filesystem);
        if (this.leftPanel.GetWindowsFileSystemUI() == null || this.rightPanel.GetWindowsFileSystemUI() == null)
            return;
        IFileSystemUI state1;
        IFileSystemContextInfoProvider state2;
        string state3;
        IFileSystemContextInfoProvider state4;
        string state5;
        if (object.ReferenceEquals((object) this.SelectedPanel, (object) this.leftPanel))
        {
            state1 = this.leftPanel.GetWindowsFileSystemUI();
            state2 = this.leftContextInfoProvider;
            state3 = this.leftPanel.GetWindowsFileSystemUI().CurrentLocationID;
            state4 = this.rightContextInfoProvider;
            state5 = this.rightPanel.GetWindowsFileSystemUI().CurrentLocationID;
        }
        else
        {
            state1 = this.rightPanel.GetWindowsFileSystemUI();
            state2 = this.rightContextInfoProvider;
            state3 = this.rightPanel.GetWindowsFileSystemUI().CurrentLocationID;
            state4 = this.leftContextInfoProvider;
            state5 = this.leftPanel.GetWindowsFileSystemUI().CurrentLocationID;
        }
        if (state2 == null || state3 == null || state4 == null || state5 == null)
            return;
        this.deleteButton.IsEnabled = state1.CanDeleteSelectedItems;
        this.renameButton.IsEnabled = state1.CanRenameSelectedItem;
        this.createFolderButton.IsEnabled = state1.CanCreateDirectory;
        // Copy and move need a target, so they appear only in two-panel mode, where the other
        // panel's current location is the destination.
        if (this.Mode == FileManagementUIMode.TwoPanel)
        {
            this.copyButton.Visibility = Visibility.Visible;
            this.moveButton.Visibility = Visibility.Visible;
            // ORs together the node types of all selected items; it stops once every type bit is
            // set, since more items cannot add anything.
            FileSystemNodeType fileSystemNodeType = FileSystemNodeType.None;
            foreach (string selectedNodeId in state1.SelectedNodeIDs)
            {
                fileSystemNodeType |= state1.FileSystemProvider.GetNodeByID(selectedNodeId, FileSystemNodeProperties.Type).NodeType;
                if (fileSystemNodeType == FileSystemNodeType.All)
                    break;
            }
            // Copy is enabled only if the target location accepts every type selected. For
            // example, with types A|B selected and only A allowed, A != A|B and the button is
            // disabled. An empty selection gives None, which always passes the mask test.
            this.copyButton.IsEnabled = state1.CanCopySelectedItems && (state4.GetAllowedChildNodeTypes(state5) & fileSystemNodeType) == fileSystemNodeType;
            this.moveButton.IsEnabled = state1.CanMoveSelectedItems && (state4.GetAllowedChildNodeTypes(state5) & fileSystemNodeType) == fileSystemNodeType;
            this.copyLeftButton.Visibility = Visibility.Collapsed;
            this.uploadFileButton.Visibility = Visibility.Collapsed;
            this.uploadFolderButton.Visibility = Visibility.Collapsed;
        }
        else
        {
            // Single-panel mode shows download and upload buttons in place of copy and move.
            this.copyButton.Visibility = Visibility.Collapsed;
            this.moveButton.Visibility = Visibility.Collapsed;
            this.copyLeftButton.Visibility = Visibility.Visible;
            this.uploadFileButton.Visibility = Visibility.Visible;
            this.uploadFolderButton.Visibility = Visibility.Visible;
            this.copyLeftButton.IsEnabled = state1.CanCopySelectedItems;
            this.uploadFolderButton.IsEnabled = state1.CanUploadFolder;
            this.uploadFileButton.IsEnabled = state1.CanUploadFile;
        }
    }

    private void OnCustomToolbarActionsChanged(object sender, NotifyCollectionChangedEventArgs e) => this.RebuildCustomToolbar();

    /// <summary>
    /// Handlers are detached from the old buttons before they are cleared, so the discarded
    /// elements keep no references to this control. Any child that is not a Button is treated as a
    /// ToggleButton, which holds because only this method adds children.
    /// </summary>
    private void RebuildCustomToolbar()
    {
        foreach (UIElement child in this.toolbarPanel.Children)
        {
            if (child is Button)
            {
                ((ButtonBase) child).Click -= new RoutedEventHandler(this.OnCustomButtonClick);
            }
            else
            {
                ((ToggleButton) child).Checked -= new RoutedEventHandler(this.OnCustomToggleChanged);
                ((ToggleButton) child).Unchecked -= new RoutedEventHandler(this.OnCustomToggleChanged);
            }
        }
        this.toolbarPanel.Children.Clear();
        foreach (UIAction customToolbarAction in this.CustomToolbarActions)
        {
            ButtonBase element;
            // Actions that can be checked become toggle buttons, whose Checked and Unchecked
            // events both go to one handler.
            if (customToolbarAction.CanBeChecked)
            {
                element = (ButtonBase) new ToggleButton();
                ((ToggleButton) element).Checked += new RoutedEventHandler(this.OnCustomToggleChanged);
                ((ToggleButton) element).Unchecked += new RoutedEventHandler(this.OnCustomToggleChanged);
                element.Style = (Style) this.FindResource((object) ResourceStrings.GetString(1711085846));
            }
            else
            {
                element = (ButtonBase) new Button();
                element.Click += new RoutedEventHandler(this.OnCustomButtonClick);
                element.Style = (Style) this.FindResource((object) ResourceStrings.GetString(1711086021));
            }
            element.Content = (object) customToolbarAction.DisplayText;
            element.ToolTip = (object) customToolbarAction.ToolTipText;
            if (customToolbarAction.Image != null)
                AttachedImage.SetImage((DependencyObject) element, this.imageSourceFactory.GetImageSource((object) customToolbarAction.Image));
            // The Tag keeps the action so the click, toggle and state-refresh code can get it back
            // from the button.
            element.Tag = (object) customToolbarAction;
            this.toolbarPanel.Children.Add((UIElement) element);
        }
        // The toolbar strip is collapsed whenever there are no custom actions.
        this.toolbarPanel.Visibility = this.CustomToolbarActions.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Copies the toggle's new state into the action it was built for.
    /// </summary>
    private void OnCustomToggleChanged(object sender, RoutedEventArgs e)
    {
        ToggleButton toggleButton = (ToggleButton) sender;
        ((UIAction) toggleButton.Tag).IsChecked = toggleButton.IsChecked.Value;
    }

    private void OnCustomButtonClick(object sender, RoutedEventArgs e) => ((UIAction) ((ButtonBase) sender).Tag).Execute();

    /// <summary>
    /// Asks each action to recompute its state and mirrors it on the button. Setting IsChecked
    /// raises Checked or Unchecked, which writes the same value back to the action through
    /// OnCustomToggleChanged.
    /// </summary>
    private void UpdateCustomToolbarStates()
    {
        foreach (UIElement child in this.toolbarPanel.Children)
        {
            UIAction tag = (UIAction) ((ButtonBase) child).Tag;
            tag.UpdateState();
            child.IsEnabled = tag.IsEnabled;
            if (child is ToggleButton)
                ((ToggleButton) child).IsChecked = new bool?(tag.IsChecked);
        }
    }

    /// <summary>
    /// Runs whenever the shell reports idle, so toolbar states, command states and the
    /// create-folder label track changes made elsewhere, and both width histories are ticked.
    /// </summary>
    private void OnShellIdle(object sender, EventArgs e)
    {
        this.UpdateCustomToolbarStates();
        this.UpdateCommandStates();
        this.UpdateCreateFolderButton();
        this.leftWidthHistory.Tick();
        this.rightWidthHistory.Tick();
    }

    /// <summary>
    /// Builds the create-folder label from the provider's term for a child container at the current
    /// location, or uses a fixed resource text when no child directory can be created there.
    /// </summary>
    private void UpdateCreateFolderButton()
    {
        if (this.SelectedPanel == null)
            return;
        IFileSystemContextInfoProvider contextInfoProvider = object.ReferenceEquals((object) this.SelectedPanel, (object) this.leftPanel) ? this.leftContextInfoProvider : this.rightContextInfoProvider;
        if (contextInfoProvider == null)
            return;
        string str;
        if (contextInfoProvider.CanCreateChildDirectory(this.SelectedPanel.FileSystemUI.CurrentLocationID))
        {
            str = ResourceStrings.GetString(1711086151) + contextInfoProvider.GetChildContainerTerm(this.SelectedPanel.FileSystemUI.CurrentLocationID, TermCompositionFlags.None);
        }
        else
        {
            str = ResourceStrings.GetString(1711086074);
        }
        // Comparing with the current content skips reassigning the same label on every idle pass.
        if (this.createFolderButton.Content as string == str)
            return;
        this.createFolderButton.Content = (object) str;
        this.createFolderButton.ToolTip = (object) (str + ResourceStrings.GetString(1711085955));
    }

    /// <summary>
    /// A panel gets the highlighted border style only when it is selected and either holds keyboard
    /// focus or has focus locked within it. If a style resource is not found, the border keeps its
    /// current style.
    /// </summary>
    private void UpdatePanelBorderStyles()
    {
        if (this.TryFindResource((this.leftPanel.IsPanelSelected && (this.leftPanel.IsKeyboardFocusWithin || JalvaDor.UI.Windows.Presentation.Input.FocusRetainer.GetIsFocusLockedWithin((DependencyObject) this.leftPanel)) ? ResourceStrings.GetString(1711085986) : ResourceStrings.GetString(1711085983))) is Style leftStyle)
            this.leftPanelBorder.Style = leftStyle;
        if (this.TryFindResource((this.rightPanel.IsPanelSelected && (this.rightPanel.IsKeyboardFocusWithin || JalvaDor.UI.Windows.Presentation.Input.FocusRetainer.GetIsFocusLockedWithin((DependencyObject) this.rightPanel)) ? ResourceStrings.GetString(1711087210) : ResourceStrings.GetString(1711087183))) is Style rightStyle)
            this.rightPanelBorder.Style = rightStyle;
    }

    /// <summary>
    /// Only the panel that became selected acts; the panel that was deselected returns here.
    /// </summary>
    private void OnLeftPanelSelectionChanged(object sender, EventArgs e)
    {
        if (!this.leftPanel.IsPanelSelected)
            return;
        // Assigning the panel that is already selected is a no-op in the setter, so this does not
        // loop back.
        this.SelectedPanel = (IFileManagementPanelUI) this.leftPanel;
        this.UpdateCommandStates();
        this.EditPanelProperties(this.leftPanel);
        this.UpdatePanelBorderStyles();
    }

    private void OnRightPanelSelectionChanged(object sender, EventArgs e)
    {
        if (!this.rightPanel.IsPanelSelected)
            return;
        this.SelectedPanel = (IFileManagementPanelUI) this.rightPanel;
        this.UpdateCommandStates();
        this.EditPanelProperties(this.rightPanel);
        this.UpdatePanelBorderStyles();
    }

    public object UI => (object) this;

    /// <summary>
    /// Download belongs to single-panel mode; in two-panel mode the copy command takes its place.
    /// </summary>
    private void Download()
    {
        if (this.Mode == FileManagementUIMode.TwoPanel)
            return;
        this.SelectedPanel.FileSystemUI.ShowDownloadUIForSelectedItems();
    }

    private void OnDownloadClick(object sender, RoutedEventArgs e) => this.Download();

    private void UploadFile()
    {
        // The enabled check makes the keyboard shortcut obey the same state as the button.
        if (this.Mode == FileManagementUIMode.TwoPanel || !this.uploadFileButton.IsEnabled)
            return;
        this.SelectedPanel.FileSystemUI.ShowUploadFileUI();
    }

    private void OnUploadFileClick(object sender, RoutedEventArgs e) => this.UploadFile();

    private void UploadFolder()
    {
        if (this.Mode == FileManagementUIMode.TwoPanel || !this.uploadFolderButton.IsEnabled)
            return;
        this.SelectedPanel.FileSystemUI.ShowUploadFolderUI();
    }

    private void OnUploadFolderClick(object sender, RoutedEventArgs e) => this.UploadFolder();

    private void OnRenameClick(object sender, RoutedEventArgs e) => this.Rename();

    /// <summary>
    /// Holding Shift alone turns a copy into a duplicate within the selected panel.
    /// </summary>
    private void OnCopyClick(object sender, RoutedEventArgs e)
    {
        if (System.Windows.Input.Keyboard.Modifiers != ModifierKeys.Shift)
            this.CopyOrMove(UniformBulkOperationType.Copy, false);
        else
            this.CopyOrMove(UniformBulkOperationType.Copy, true);
    }

    private void OnMoveClick(object sender, RoutedEventArgs e) => this.CopyOrMove(UniformBulkOperationType.Move, false);

    private void OnDeleteClick(object sender, RoutedEventArgs e) => this.Delete();

    private void OnCreateFolderClick(object sender, RoutedEventArgs e) => this.CreateFolder();

    /// <summary>
    /// The recent location is keyed by the project ID formatted with a resource format string, plus
    /// the service name and the current location.
    /// </summary>
    private void RegisterRecentLocation(IFileSystemUI fileSystemUI) => this.recentLocationsService.Value.RegisterLocation(((ISolutionItem) fileSystemUI.FileSystemProvider.Project).ID.ToString(ResourceStrings.GetString(1711087119)), fileSystemUI.FileSystemProvider.ServiceName, fileSystemUI.CurrentLocationID);

    private void Delete()
    {
        if (this.SelectedPanel == null)
            return;
        this.SelectedPanel.FileSystemUI.ShowDeletionUIForSelectedItems();
    }

    private void CreateFolder()
    {
        if (this.SelectedPanel == null)
            return;
        this.SelectedPanel.FileSystemUI.ShowDirectoryCreationUI();
    }

    /// <summary>
    /// Returns early for a normal copy or move in single-panel mode, with no selected panel, or
    /// when the matching button is disabled. Otherwise the selected panel is the source and the
    /// other panel the target, and a bulk copy/move dialog opens with the selection as a hint.
    /// </summary>
    private void CopyOrMove(UniformBulkOperationType operationType, bool duplicate)
    {
        if (!duplicate && this.Mode == FileManagementUIMode.SinglePanel || this.SelectedPanel == null || operationType == UniformBulkOperationType.Copy && !this.copyButton.IsEnabled || operationType == UniformBulkOperationType.Move && !this.moveButton.IsEnabled)
            return;
        IFileSystemUI fileSystemUi1;
        IFileSystemUI fileSystemUi2;
        if (object.ReferenceEquals((object) this.SelectedPanel, (object) this.leftPanel))
        {
            fileSystemUi1 = this.leftPanel.GetWindowsFileSystemUI();
            fileSystemUi2 = this.rightPanel.GetWindowsFileSystemUI();
        }
        else
        {
            fileSystemUi1 = this.rightPanel.GetWindowsFileSystemUI();
            fileSystemUi2 = this.leftPanel.GetWindowsFileSystemUI();
        }
        string[] selectedNodeIds = fileSystemUi1.SelectedNodeIDs;
        // An empty or missing selection has nothing to transfer, so no dialog is shown.
        if (selectedNodeIds == null || selectedNodeIds.Length == 0)
            return;
        UniformBulkCopyOrMoveParameters bulkCopyOrMoveParameters = new UniformBulkCopyOrMoveParameters()
        {
            OperationType = operationType,
            SourceProject = fileSystemUi1.FileSystemProvider.Project,
            SourceServiceName = fileSystemUi1.FileSystemProvider.ServiceName,
            TargetProject = fileSystemUi2.FileSystemProvider.Project,
            TargetServiceName = fileSystemUi2.FileSystemProvider.ServiceName,
            SourceBaseContainerNodeID = fileSystemUi1.CurrentLocationID,
            TargetBaseContainerNodeID = fileSystemUi2.CurrentLocationID,
            SourceFilesNodeIDsHint = selectedNodeIds
        };
        FileSystemUICopyOrMoveParameters uiParameters = (FileSystemUICopyOrMoveParameters) null;
        // Duplicating acts only on the focused node, which must belong to the selection. A free
        // sibling ID is searched for in the current listing; the selection and the hint are
        // narrowed to that node, and the name reported for the generated ID becomes its new name.
        if (duplicate)
        {
            string currentNodeId = fileSystemUi1.CurrentNodeID;
            if (!fileSystemUi1.FileSystemProvider.ContainsNodeID((IEnumerable<string>) selectedNodeIds, currentNodeId, IDComparisonType.Normalized))
                return;
            string duplicatedNodeId = FileManagementControl.FindDuplicateNodeID(fileSystemUi1.FileSystemProvider, object.ReferenceEquals((object) this.SelectedPanel, (object) this.leftPanel) ? this.leftContextInfoProvider : this.rightContextInfoProvider, fileSystemUi1.NodeIDs, currentNodeId, 100U);
            if (string.IsNullOrEmpty(duplicatedNodeId))
                return;
            fileSystemUi1.SelectedNodeIDs = new string[1]
            {
                currentNodeId
            };
            bulkCopyOrMoveParameters.SourceFilesNodeIDsHint = new string[1]
            {
                currentNodeId
            };
            bulkCopyOrMoveParameters.NewNodeNamesBySourceID[currentNodeId] = fileSystemUi1.FileSystemProvider.GetNodeByID(duplicatedNodeId, FileSystemNodeProperties.Name).Name;
        }
        Window window = (Window) this.bulkOperationsUIService.Value.GetUniformBulkCopyOrMoveUI(bulkCopyOrMoveParameters);
        window.Owner = Window.GetWindow((DependencyObject) this);
        // A dialog that closes with false means the user cancelled, and nothing is transferred.
        if (!window.ShowDialog().Value)
            return;
        Guid id = ((ISolutionItem) bulkCopyOrMoveParameters.TargetProject).ID;
        // The user may have changed the target in the dialog, so the result is compared with both
        // panels. flag1 means it is still the other panel's current location (same project ID,
        // normalized node match). flag2 is checked only when flag1 is false and means the target
        // is the source panel's own location, as in duplication.
        bool flag1 = id.Equals(((ISolutionItem) fileSystemUi2.FileSystemProvider.Project).ID) && FileSystemProviderExtensions.CompareNodesByID(fileSystemUi2.FileSystemProvider, bulkCopyOrMoveParameters.TargetBaseContainerNodeID, fileSystemUi2.CurrentLocationID, IDComparisonType.Normalized);
        bool flag2;
        if (!flag1)
        {
            id = ((ISolutionItem) bulkCopyOrMoveParameters.TargetProject).ID;
            flag2 = id.Equals(((ISolutionItem) fileSystemUi1.FileSystemProvider.Project).ID) && FileSystemProviderExtensions.CompareNodesByID(fileSystemUi1.FileSystemProvider, bulkCopyOrMoveParameters.TargetBaseContainerNodeID, fileSystemUi1.CurrentLocationID, IDComparisonType.Normalized);
        }
        else
            flag2 = false;
        // When the target is shown in a panel, that panel's UI runs the transfer without another
        // dialog, using sizes keyed by node ID. Duplicate IDs in SelectedNodes would make
        // ToDictionary throw.
        if (flag1 | flag2)
            uiParameters = new FileSystemUICopyOrMoveParameters()
            {
                OperationType = operationType,
                Source = fileSystemUi1,
                StartWithoutDialog = true,
                NodeSizesBySourceID = (IDictionary<string, long?>) fileSystemUi1.SelectedNodes.ToDictionary<IFileSystemNode, string, long?>((Func<IFileSystemNode, string>) (n => n.ID), (Func<IFileSystemNode, long?>) (n => n.Size))
            };
        if (flag1)
        {
            fileSystemUi2.ShowCopyOrMoveUIForSelectedItems(uiParameters);
            this.RegisterRecentLocation(fileSystemUi1);
        }
        else if (flag2)
        {
            // Transfers into the source panel carry the new names chosen for duplicates.
            uiParameters.NewNodeNamesBySourceID = bulkCopyOrMoveParameters.NewNodeNamesBySourceID;
            fileSystemUi1.ShowCopyOrMoveUIForSelectedItems(uiParameters);
        }
        else
        {
            // When the target is in neither panel, the general file operations service runs the
            // transfer with target-type validation turned on, sizes keyed by ordinal ID, and a UI
            // delay allowed only if FileSystemView permits transfer between the two projects given
            // the local file system project.
            bulkCopyOrMoveParameters.ValidateTargetContainerAllowedNodeTypes = true;
            bulkCopyOrMoveParameters.NodeSizesBySourceID = (IDictionary<string, long?>) fileSystemUi1.SelectedNodes.ToDictionary<IFileSystemNode, string, long?>((Func<IFileSystemNode, string>) (n => n.ID), (Func<IFileSystemNode, long?>) (n => n.Size), (IEqualityComparer<string>) StringComparer.Ordinal);
            this.fileOperationsUIControlService.Value.ShowCopyOrMoveUI(new JalvaDor.Windows.Contracts.UI.Files.FileOperations.CopyOrMoveUIParameters()
            {
                OperationParameters = bulkCopyOrMoveParameters,
                StartWithoutDialog = true,
                Owner = Window.GetWindow((DependencyObject) this),
                UIDelayAllowed = FileSystemView.CanTransferBetweenProjects(bulkCopyOrMoveParameters.SourceProject, bulkCopyOrMoveParameters.TargetProject, ((ISolutionItem) ((IFileSystemProvider) this.localFileSystemService.Value.GetProvider()).Project).ID, (FilesDragAndDropData) null)
            });
            this.RegisterRecentLocation(fileSystemUi1);
        }
    }

    /// <summary>
    /// Asks the context provider for candidate IDs with suffix index 1, 2 and so on up to
    /// maxAttempts, and returns the first that does not already appear in nodeIDs under normalized
    /// comparison. For example, if candidate 1 is taken and candidate 2 is free, candidate 2 is
    /// returned.
    /// </summary>
    private static string FindDuplicateNodeID(
      IFileSystemProvider provider,
      IFileSystemContextInfoProvider contextInfoProvider,
      string[] nodeIDs,
      string nodeID,
      uint maxAttempts)
    {
        string str = (string) null;
        try
        {
            for (uint index = 1; index <= maxAttempts; ++index)
            {
                string duplicatedNodeId = contextInfoProvider.GetDuplicatedNodeID(nodeID, index);
                // An empty candidate means the provider has nothing more to offer, so the search
                // ends and null is returned.
                if (string.IsNullOrEmpty(duplicatedNodeId))
                    break;
                if (!provider.ContainsNodeID((IEnumerable<string>) nodeIDs, duplicatedNodeId, IDComparisonType.Normalized))
                {
                    str = duplicatedNodeId;
                    break;
                }
            }
        }
        catch (Exception)
        {
            // If any call throws, the original node ID is returned in place of a candidate.
            return nodeID;
        }
        return str;
    }

    private void Rename()
    {
        if (this.SelectedPanel == null)
            return;
        this.SelectedPanel.FileSystemUI.ShowRenameUIForSelectedItem();
    }

    /// <summary>
    /// Handles the shortcuts: Tab or Shift+Tab switches panels, F5 copies, Shift+F5 duplicates, F6
    /// moves, Ctrl+D downloads, Ctrl+M toggles the mode, Ctrl+U uploads a file and Ctrl+Shift+U a
    /// folder. Only Tab and F5 mark the event handled, and the base handler always runs.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Tab:
                // Tab switches panels only in two-panel mode, with no modifier or Shift alone, and
                // only when the focus manager leaves this navigation to the control.
                if (this.Mode == FileManagementUIMode.TwoPanel && (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.None || System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift) && this.focusManager.Value.ShouldProcessKeyboardNavigation((DependencyObject) this, e.Key))
                {
                    IFileManagementPanelUI selectedPanel = this.SelectedPanel;
                    // With no panel selected, or the right one selected, the left panel becomes
                    // selected; otherwise the right one does.
                    if (selectedPanel == null || object.ReferenceEquals((object) selectedPanel, (object) this.rightPanel))
                        this.SelectedPanel = (IFileManagementPanelUI) this.leftPanel;
                    else
                        this.SelectedPanel = (IFileManagementPanelUI) this.rightPanel;
                    e.Handled = true;
                }
                break;
            case Key.F5:
                if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (this.Mode == FileManagementUIMode.TwoPanel)
                    {
                        this.CopyOrMove(UniformBulkOperationType.Copy, false);
                        e.Handled = true;
                    }
                }
                else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    // Shift+F5 is passed on in either mode, because CopyOrMove accepts duplication
                    // even in single-panel mode.
                    this.CopyOrMove(UniformBulkOperationType.Copy, true);
                    e.Handled = true;
                }
                break;
            case Key.F6:
                if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.None)
                    this.CopyOrMove(UniformBulkOperationType.Move, false);
                break;
            case Key.D:
                // The Control test is a bit test, so extra modifiers held with Ctrl still trigger
                // the command.
                if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.None)
                    this.Download();
                break;
            case Key.M:
                if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.None)
                    this.ToggleMode();
                break;
            case Key.U:
                if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.None)
                {
                    if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None)
                    {
                        this.UploadFolder();
                        break;
                    }
                    this.UploadFile();
                }
                break;
        }
        base.OnPreviewKeyDown(e);
    }

    IFileManagementPanelUI IFileManagementUI.LeftPanel => (IFileManagementPanelUI) this.leftPanel;

    IFileManagementPanelUI IFileManagementUI.RightPanel => (IFileManagementPanelUI) this.rightPanel;

    public IFileManagementPanelUI SelectedPanel
    {
        get => this.selectedPanel;
        // The old panel is deselected before the new one is selected, and the field is set before
        // the new flag, so a handler that re-enters with the same panel stops at the equality
        // check. Both events are raised on every real change.
        set
        {
            if (this.selectedPanel == value)
                return;
            if (this.selectedPanel != null)
                this.selectedPanel.IsPanelSelected = false;
            this.selectedPanel = value;
            if (this.selectedPanel != null)
                this.selectedPanel.IsPanelSelected = true;
            this.RaiseSelectedPanelChanged();
            this.RaiseFileNodeSelectionChanged();
        }
    }

    private void RaiseSelectedPanelChanged()
    {
        EventHandler handler = this.SelectedPanelChanged;
        if (handler == null)
            return;
        handler((object) this, EventArgs.Empty);
    }

    public event EventHandler SelectedPanelChanged;

    public ObservableCollection<UIAction> CustomToolbarActions => this.customToolbarActions;

    /// <summary>
    /// Replaces the collection without moving the CollectionChanged subscription made in
    /// OnApplyTemplate.
    /// </summary>
    private void SetCustomToolbarActions(ObservableCollection<UIAction> actions) => this.customToolbarActions = actions;

    /// <summary>
    /// Sets the button icon and tooltip, pushes the mode to whichever panel UIs exist, saves it
    /// under the prefixed key and recomputes command states.
    /// </summary>
    private void SetViewMode(FileSystemViewMode value)
    {
        this.viewMode = value;
        object imageArray;
        if (this.viewMode == FileSystemViewMode.Thumbnails)
        {
            imageArray = Icons.IconViewMode();
            this.viewModeButton.ToolTip = (object) ResourceStrings.GetString(1711087111);
        }
        else
        {
            imageArray = Icons.ListViewMode();
            this.viewModeButton.ToolTip = (object) ResourceStrings.GetString(1711087138);
        }
        AttachedImage.SetImage((DependencyObject) this.viewModeButton, this.imageSourceFactory.GetImageSource((object) imageArray));
        IWindowsFileSystemUI windowsFileSystemUi = this.leftPanel.GetWindowsFileSystemUI();
        if (windowsFileSystemUi != null)
            windowsFileSystemUi.ViewMode = this.viewMode;
        windowsFileSystemUi = this.rightPanel.GetWindowsFileSystemUI();
        if (windowsFileSystemUi != null)
            windowsFileSystemUi.ViewMode = this.viewMode;
        this.WriteSetting(ResourceStrings.GetString(1711085902), this.viewMode.ToString());
        this.UpdateCommandStates();
    }

    public FileManagementUIMode Mode
    {
        get => this.mode;
        // The setter has no same-value check, so assigning the current mode reapplies the layout
        // and saves the setting again.
        set
        {
            this.mode = value;
            // In single-panel mode the right panel and splitter are hidden, the left column takes
            // all star space and the left panel is forced to be selected.
            if (this.mode == FileManagementUIMode.SinglePanel)
            {
                this.rightPanelBorder.Visibility = Visibility.Collapsed;
                this.panelSplitter.Visibility = Visibility.Collapsed;
                this.leftColumn.Width = new GridLength(1.0, GridUnitType.Star);
                this.rightColumn.Width = GridLength.Auto;
                this.SelectedPanel = (IFileManagementPanelUI) this.leftPanel;
                AttachedImage.SetImage((DependencyObject) this.modeButton, this.imageSourceFactory.GetImageSource((object) Icons.SinglePanelMode()));
            }
            else
            {
                this.rightPanelBorder.Visibility = Visibility.Visible;
                this.panelSplitter.Visibility = Visibility.Visible;
                this.rightColumn.Width = new GridLength(1.0, GridUnitType.Star);
                // The saved splitter value is either missing or a default marker, both meaning
                // equal columns, or a number, optionally marked as a percentage by a suffix.
                string str = this.ReadSetting(ResourceStrings.GetString(1711087299));
                if (str == null || str == ResourceStrings.GetString(1711082396))
                {
                    this.leftColumn.Width = new GridLength(1.0, GridUnitType.Star);
                }
                else
                {
                    bool flag = false;
                    // Only the last character is removed, so the suffix resource is treated as a
                    // single character.
                    if (str.EndsWith(ResourceStrings.GetString(1711087318)))
                    {
                        flag = true;
                        str = str.Substring(0, str.Length - 1);
                    }
                    double result;
                    // Parsed with the invariant culture, so a value saved under one regional
                    // setting reads back the same under another. An unparsable value leaves the
                    // column width unchanged.
                    if (double.TryParse(str, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, (IFormatProvider) NumberFormatInfo.InvariantInfo, out result))
                    {
                        if (flag)
                        {
                            // A percentage needs the grid's actual width, so before loading it is
                            // kept in pendingLeftWidthPercent for OnRootGridSizeChanged to apply.
                            if (this.IsLoaded)
                                this.ApplyLeftWidthPercent(result);
                            else
                                this.pendingLeftWidthPercent = new double?(result);
                        }
                        else
                            this.leftColumn.Width = new GridLength(result, GridUnitType.Pixel);
                    }
                }
                AttachedImage.SetImage((DependencyObject) this.modeButton, this.imageSourceFactory.GetImageSource((object) Icons.DualPanelMode()));
            }
            // Queues stabilization, saves the mode under the prefixed key and recomputes which
            // command buttons are visible.
            this.ScheduleColumnWidthUpdate();
            this.WriteSetting(ResourceStrings.GetString(1711085950), this.mode.ToString());
            this.UpdateCommandStates();
        }
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        // Star weights are stored as pixel counts by StabilizeColumnWidths, so a value larger than
        // the control's width means the layout no longer fits; both columns reset to equal stars
        // and are stabilized again.
        if (!(this.leftColumn.Width.Value > this.ActualWidth))
            return;
        this.leftColumn.Width = new GridLength(1.0, GridUnitType.Star);
        this.rightColumn.Width = new GridLength(1.0, GridUnitType.Star);
        this.ScheduleColumnWidthUpdate();
    }

    /// <summary>
    /// A left-button double-click on the splitter resets both panels to equal width.
    /// </summary>
    private void OnSplitterDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left)
            return;
        this.leftColumn.Width = new GridLength(1.0, GridUnitType.Star);
        this.rightColumn.Width = new GridLength(1.0, GridUnitType.Star);
        this.ScheduleColumnWidthUpdate();
        e.Handled = true;
    }

    /// <summary>
    /// Queues at most one StabilizeColumnWidths call at Render priority. In single-panel mode
    /// nothing is queued and the pending flag is cleared.
    /// </summary>
    private void ScheduleColumnWidthUpdate()
    {
        if (this.mode == FileManagementUIMode.SinglePanel)
        {
            this.isWidthUpdatePending = false;
        }
        else
        {
            if (this.isWidthUpdatePending)
                return;
            this.isWidthUpdatePending = true;
            this.Dispatcher.BeginInvoke((Delegate) new Action(this.StabilizeColumnWidths), DispatcherPriority.Render, Array.Empty<object>());
        }
    }

    /// <summary>
    /// Saves the splitter as a percentage of the width left after the splitter, or as the default
    /// marker while the left column is still exactly 1*. For example, left 300 in a grid of 1005
    /// with a 5-wide splitter gives 300 / 1000 * 100 = 30.
    /// </summary>
    private void OnLeftBorderSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (this.mode == FileManagementUIMode.SinglePanel)
            return;
        string s = ResourceStrings.GetString(1711082396);
        if (!this.leftColumn.Width.IsStar || this.leftColumn.Width.Value != 1.0)
        {
            // A zero grid width would divide by zero, so the default marker is saved instead.
            if (this.rootGrid.ActualWidth > 0.0)
                s = string.Format(ResourceStrings.GetString(1711087342), (object) (this.leftColumn.ActualWidth / (this.rootGrid.ActualWidth - this.splitterColumn.ActualWidth) * 100.0).ToString((IFormatProvider) NumberFormatInfo.InvariantInfo));
        }
        this.WriteSetting(ResourceStrings.GetString(1711087299), s);
    }

    /// <summary>
    /// Besides the prefixed key that SetViewMode writes, the choice is saved under the global key,
    /// which LoadSettings falls back to for prefixes with no value of their own.
    /// </summary>
    private void ToggleViewMode()
    {
        if (this.viewMode == FileSystemViewMode.Details)
            this.SetViewMode(FileSystemViewMode.Thumbnails);
        else
            this.SetViewMode(FileSystemViewMode.Details);
        this.settingsService.SetValue(ResourceStrings.GetString(1711085919), this.viewMode.ToString());
    }

    private void OnViewModeClick(object sender, RoutedEventArgs e)
    {
        // The wait cursor is set before switching, since both panels apply the new view mode
        // synchronously.
        this.shellService.SetWaitCursor();
        this.ToggleViewMode();
    }

    /// <summary>
    /// Also saves the mode under the global fallback key and recomputes the left column's maximum
    /// width for the new mode.
    /// </summary>
    private void ToggleMode()
    {
        if (this.mode == FileManagementUIMode.SinglePanel)
            this.Mode = FileManagementUIMode.TwoPanel;
        else
            this.Mode = FileManagementUIMode.SinglePanel;
        this.settingsService.SetValue(ResourceStrings.GetString(1711085835), this.mode.ToString());
        this.UpdateLeftColumnMaxWidth();
    }

    private void OnModeClick(object sender, RoutedEventArgs e) => this.ToggleMode();

    /// <summary>
    /// Returns an empty array, never null, when no panel is selected.
    /// </summary>
    public string[] SelectedFileNodeIDs => this.SelectedPanel != null ? this.SelectedPanel.FileSystemUI.SelectedNodeIDs : Gapotchenko.FX.Empty<string>.Array;

    private void RaiseFileNodeSelectionChanged()
    {
        EventHandler handler = this.FileNodeSelectionChanged;
        if (handler == null)
            return;
        handler((object) this, EventArgs.Empty);
    }

    public event EventHandler FileNodeSelectionChanged;

    private bool IsPanelActive() => this.isPanelActive;

    /// <summary>
    /// Turning activity off clears PanelActive on both UIs; turning it on sets it only on the
    /// selected panel, which must be set at that point.
    /// </summary>
    private void SetPanelActive(bool value)
    {
        if (this.isPanelActive == value)
            return;
        this.isPanelActive = value;
        if (!this.isPanelActive)
        {
            this.leftPanel.GetWindowsFileSystemUI().PanelActive = false;
            this.rightPanel.GetWindowsFileSystemUI().PanelActive = false;
        }
        else
            this.SelectedPanel.FileSystemUI.PanelActive = this.isPanelActive;
    }

    protected override void OnIsKeyboardFocusWithinChanged(
      DependencyPropertyChangedEventArgs e)
    {
        // When focus enters the control, inactive highlighting is removed from both panels; when
        // it leaves, only the selected panel keeps its selection shown as inactive.
        if ((bool) e.NewValue)
        {
            this.SetPanelActive(true);
            this.leftPanel.GetWindowsFileSystemUI().IsInactiveHighlighted = false;
            this.rightPanel.GetWindowsFileSystemUI().IsInactiveHighlighted = false;
        }
        else
        {
            this.SetPanelActive(false);
            this.SelectedPanel.FileSystemUI.IsInactiveHighlighted = true;
        }
        base.OnIsKeyboardFocusWithinChanged(e);
    }

    /// <summary>
    /// The first size change with a real width applies any saved percentage held back before
    /// loading, then caps the left column and queues stabilization.
    /// </summary>
    private void OnRootGridSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (this.pendingLeftWidthPercent.HasValue)
        {
            this.ApplyLeftWidthPercent(this.pendingLeftWidthPercent.Value);
            this.pendingLeftWidthPercent = new double?();
        }
        this.UpdateLeftColumnMaxWidth();
        this.ScheduleColumnWidthUpdate();
    }

    /// <summary>
    /// Splits the width left after the splitter by the percentage, and sets both columns as star
    /// weights equal to the pixel widths. For example, 1005 wide with a 5-wide splitter at 30%
    /// gives 300* and 700*.
    /// </summary>
    private void ApplyLeftWidthPercent(double percent)
    {
        if (this.mode != FileManagementUIMode.TwoPanel)
            return;
        double leftWidth = (this.rootGrid.ActualWidth - this.splitterColumn.ActualWidth) * percent / 100.0;
        this.leftColumn.Width = new GridLength(leftWidth, GridUnitType.Star);
        this.rightColumn.Width = new GridLength(this.rootGrid.ActualWidth - this.splitterColumn.ActualWidth - leftWidth, GridUnitType.Star);
    }

    /// <summary>
    /// In two-panel mode the left column is capped at the grid width minus 150, leaving room for
    /// the right panel. For example, 1000 gives 850; below 300 the cap stays as it was, since 150
    /// or less would be left.
    /// </summary>
    private void UpdateLeftColumnMaxWidth()
    {
        if (this.mode == FileManagementUIMode.TwoPanel)
        {
            double num = this.rootGrid.ActualWidth - 150.0;
            if (num >= 150.0)
                this.leftColumn.MaxWidth = num;
        }
        else
        {
            this.leftColumn.MaxWidth = double.PositiveInfinity;
        }
    }

    private void UpdatePropertiesEditorDeferred() => this.UpdatePropertiesEditor();

    /// <summary>
    /// Runs only after layout has given a column some width. Each visible star column gets a star
    /// weight equal to its measured width, for example 300* and 700*, so the ratio holds as the
    /// control resizes.
    /// </summary>
    private void StabilizeColumnWidths()
    {
        if (this.leftColumn.ActualWidth > 0.0 || this.rightColumn.ActualWidth > 0.0)
        {
            if (this.leftPanelBorder.Visibility != Visibility.Collapsed && this.leftColumn.Width.IsStar)
            {
                double actualWidth = this.leftColumn.ActualWidth;
                // The width is applied only if the column's history accepts it.
                if (this.leftWidthHistory.TryAdd(actualWidth))
                    this.leftColumn.Width = new GridLength(actualWidth, GridUnitType.Star);
            }
            if (this.rightPanelBorder.Visibility != Visibility.Collapsed && this.rightColumn.Width.IsStar)
            {
                double actualWidth = this.rightColumn.ActualWidth;
                if (this.rightWidthHistory.TryAdd(actualWidth))
                    this.rightColumn.Width = new GridLength(actualWidth, GridUnitType.Star);
            }
        }
        // Always cleared, so the next ScheduleColumnWidthUpdate can queue a new pass.
        this.isWidthUpdatePending = false;
    }

    private sealed partial class WidthHistory
    {
        /// <summary>
        /// Past widths for one column, held in first-in, first-out order.
        /// </summary>
        private Queue<double> widths = new Queue<double>();
    }
}

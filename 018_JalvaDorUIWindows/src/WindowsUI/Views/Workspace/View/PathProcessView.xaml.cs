/*
 * Shows recently used connections whose nodes are currently loaded as links that reopen them, plus
 * a status line for background update checks. The MEF [Import] fields must be filled before the
 * first Loaded. That first Loaded subscribes to recent-connection and workspace item events and
 * builds the list, and later events queue rebuilds on the dispatcher. Attaching to a visual parent
 * starts the update monitor and a ten-minute polling timer, and detaching stops the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using App.Shell;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.RecentConnection;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.MessageBox;
using JalvaDor.Contracts.Workspace.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.UI.Windows.Shell.Commands.Help;
using JalvaDor.Windows.Contracts.UI.Images;

namespace Dialogs
{
    internal sealed partial class RecentConnectionsPanel : UserControl
    {
        /// <summary>
        /// One list row. Path and Image are properties because WPF binding reads properties, while
        /// Descriptor is a field kept only for reopening or removing the connection.
        /// </summary>
        private sealed class RecentItem 
        {
            public string Path { get; set; }
            public object Image { get; set; }
            public RecentConnectionDescriptor Descriptor;
        }

        private const int MaxWidthDefault = 750;
        private int maxWidth = MaxWidthDefault;
        /// <summary>
        /// Loaded fires again each time the control re-enters the visual tree, so this flag keeps
        /// SetupView from subscribing the same handlers twice.
        /// </summary>
        private bool isLoaded;

        [Import]
        private IRecentConnectionsService recentProjectsService;

        [Import]
        private NodeLookupService loadedNodeProvider;

        [Import]
        private IImageSourceFactory imageSourceFactory;

        [Import]
        private Lazy<IMessageBoxService> messageBoxService;

        [Import]
        private IWorkspaceUIService workspaceUI;

        [Import]
        private IComponentCompositionService compositionService;

        private CompositionBrowser stateMonitor;
        private DispatcherTimer updateCheckTimer;

        [Import]
        private Lazy<IShellService> shellService;

        public RecentConnectionsPanel()
        {
            InitializeComponent();
            // Both handlers share one name: C# picks the RoutedEventArgs overload for Loaded and
            // the SizeChangedEventArgs overload for SizeChanged.
            Loaded += PathProcessView_OnLoaded;
            SizeChanged += PathProcessView_OnLoaded;
        }

        private void PathProcessView_OnLoaded(object sender, RoutedEventArgs e)
        {
            SetupView();
        }

        private void PathProcessView_OnLoaded(object sender, SizeChangedEventArgs e)
        {
            // maxWidth acts as a floor for the border's MaxWidth: with 750, an ActualWidth of 900
            // sets MaxWidth to 900, while 600 leaves it at 750.
            if (ActualWidth > maxWidth)
            {
                contentBorder.MaxWidth = ActualWidth;
            }
            else
            {
                contentBorder.MaxWidth = maxWidth;
            }
        }

        private void SetupView()
        {
            if (isLoaded)
            {
                return;
            }

            isLoaded = true;

            recentProjectsService.ConnectionsChanged += Instance_OnNodeConnectionsChanged;
            workspaceUI.ItemNameChanged += Instance_ItemNameChanged;
            workspaceUI.ItemPositionChanged += Instance_ItemPositionChanged;
            workspaceUI.ItemsRefreshed += Instance_ItemsRefreshed;

            // always up to date from the first time that the UI is shown
            RefreshProjectsList();
        }

        private void Instance_ItemNameChanged(object sender, WorkspaceItemChangeEventArgs e)
        {
            UpdateMRUProjectDataAndDisplay();
        }

        private void Instance_ItemPositionChanged(object sender, WorkspaceItemChangeEventArgs e)
        {
            UpdateMRUProjectDataAndDisplay();
        }

        private void Instance_ItemsRefreshed(object sender, EventArgs e)
        {
            UpdateMRUProjectDataAndDisplay();
        }

        private void Instance_OnNodeConnectionsChanged(object sender, RecentConnectionsChangedEventArgs e)
        {
            UpdateMRUProjectDataAndDisplay();
        }

        private void UpdateMRUProjectDataAndDisplay()
        {
            // Runs on the UI dispatcher at ApplicationIdle, after pending input and rendering
            // work. Each event queues its own rebuild, so a burst of events rebuilds several
            // times.
            Dispatcher.BeginInvoke(new Action(RefreshProjectsList), 
                DispatcherPriority.ApplicationIdle);
        }

        private void RefreshProjectsList()
        {
            IList<RecentItem> projects = GetRecentProjectsData();
            itemsList.ItemsSource = projects;
            // The whole recent section collapses when no connection maps to a loaded node.
            recentPanel.Visibility = projects.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Keeps the service's order, skips connections whose node is not loaded, and stops at
        /// MaxCount. With MaxCount 3 and five connections where the second is unloaded, rows come
        /// from the first, third and fourth. The limit is checked after adding, so a MaxCount of
        /// zero still yields one row when any node is loaded.
        /// </summary>
        private IList<RecentItem> GetRecentProjectsData()
        {
            List<RecentItem> projects = new List<RecentItem>();

            IEnumerable<RecentConnectionDescriptor> recentProjects
                = recentProjectsService.GetConnections();

            int max = recentProjectsService.MaxCount;
            foreach (var con in recentProjects)
            {
                var node = loadedNodeProvider.TryGetLoadedNodeByID(con.ConnectionID);
                if (node != null)
                {
                    var item = new RecentItem 
                    { Path = loadedNodeProvider.BuildNodePath(node), Image = imageSourceFactory.GetImageSource(node.Image) };

                    item.Descriptor = con;

                    projects.Add(item);

                    if (projects.Count >= max)
                    {
                        break;
                    }
                }
            }

            return projects;
        }

        /// <summary>
        /// Clicks with any mouse button other than left end here: middle opens in a forced new
        /// window, and other buttons do nothing. Otherwise the modifiers must match exactly. Ctrl
        /// alone forces a new window, Shift alone asks for a new window, and Ctrl+Shift or no
        /// modifier opens normally. Non-mouse args, such as a plain Click, also take this modifier
        /// path.
        /// </summary>
        private void ReopenProject(object sender, RoutedEventArgs e)
        {
            // Requires the sender to be a Hyperlink whose DataContext is a RecentItem.
            RecentItem item = (sender as Hyperlink).DataContext as RecentItem;

            var mouseEventArgs = e as System.Windows.Input.MouseButtonEventArgs;
            if (mouseEventArgs != null && mouseEventArgs.ChangedButton != System.Windows.Input.MouseButton.Left)
            {
                if (mouseEventArgs.ChangedButton == System.Windows.Input.MouseButton.Middle)
                {
                    ReopenProject(item, true, true);
                }

                return;
            }

            bool openInNewWindow = false;
            bool forceNew = false;

            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                openInNewWindow = true;
                forceNew = true;
            }
            else if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Shift)
            {
                openInNewWindow = true;
            }

            ReopenProject(item, openInNewWindow, forceNew);
        }

        private void ReopenProject(RecentItem item, bool openInNewWindow, bool forceNew)
        {
            shellService.Value.SetWaitCursor();

            // Blocks the UI thread on the load task's Result until the descriptor resolves, and
            // the wait cursor set just before covers that pause.
            ICloudExplorerNode resolvedNode = loadedNodeProvider.LoadNode(item.Descriptor).Result;
            if (resolvedNode == null)
            {
                // A null node means the descriptor no longer resolves. Answering No keeps the
                // entry, and in either case nothing opens.
                string message = string.Format(
                    "The project {0} no longer exists.\n\nDo you want to remove the project path from your recent project list?",
                    item.Path);

                JalvaDor.Contracts.Shell.MessageBox.MessageBoxResult result = messageBoxService.Value.Show(
                    this, message, "JalvaDor",
                    JalvaDor.Contracts.Shell.MessageBox.MessageBoxButton.YesNo);

                if (result == JalvaDor.Contracts.Shell.MessageBox.MessageBoxResult.Yes)
                {
                    recentProjectsService.RemoveConnection(item.Descriptor.ConnectionID);
                }

                return;
            }

            // The last argument is the inverse of forceNew, so Ctrl-click and middle-click pass
            // false and every other route passes true.
            loadedNodeProvider.OpenNodeOn(resolvedNode, openInNewWindow, forceNew, !forceNew);
        }

        private void AddNewNode(object sender, RoutedEventArgs e)
        {
            workspaceUI.ShowAddNewProjectUI();
        }

        /// <inheritdoc/>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // Detaching tears down the timer before the base call, and attaching sets it up after
            // the call. A reparent therefore runs both in that order and ends with one running
            // timer.
            if (oldParent != null)
            {
                ResetCheckForUpdates();
            }

            base.OnVisualParentChanged(oldParent);

            if (VisualParent != null)
            {
                SetupCheckForUpdates();
            }
        }

        private void SetupCheckForUpdates()
        {
            // The monitor is created once and reused across reattachments. The current state is
            // shown right away, then the same callback is hooked to state changes and to available
            // updates.
            if (stateMonitor == null)
            {
                stateMonitor = new CompositionBrowser(compositionService);
            }

            UpdateCheckVisuals();
            stateMonitor.StateChanged(UpdateCheckMonitorOnStateChanged);
            stateMonitor.UpdatesAvailable(UpdateCheckMonitorOnStateChanged);

            if (updateCheckTimer != null)
            {
                // Stops any earlier timer before replacing it, so only one timer polls the status,
                // once every ten minutes.
                updateCheckTimer.Stop();
            }

            updateCheckTimer = new DispatcherTimer();
            updateCheckTimer.Interval = TimeSpan.FromMinutes(10);
            updateCheckTimer.Tick += UpdateCheckTimerOnTick;
            updateCheckTimer.Start();
        }

        private void ResetCheckForUpdates()
        {
            if (updateCheckTimer != null)
            {
                updateCheckTimer.Stop();
                updateCheckTimer = null;
            }

            if (stateMonitor != null)
            {
                stateMonitor.StateChanged(UpdateCheckMonitorOnStateChanged);
            }
        }

        private void UpdateCheckTimerOnTick(object sender, EventArgs e)
        {
            UpdateCheckVisuals();
        }

        private void UpdateCheckMonitorOnStateChanged(object sender, EventArgs e)
        {
            // Monitor callbacks are marshalled to the dispatcher at Normal priority before the
            // labels are touched.
            Dispatcher.BeginInvoke(new Action(UpdateCheckVisuals));
        }

        private void UpdateCheckVisuals()
        {
            // Needs stateMonitor, which exists only after the control first gains a visual parent.
            // The timer and callbacks that call this method are created in that same setup.
            int index;
            int count;
            TrackerState state = stateMonitor.TryGetUpdateCheckState(out index, out count);

            if (state == TrackerState.Idle)
            {
                statusGrid.Visibility = Visibility.Collapsed;
                statusLabel.Content = null;
                return;
            }

            statusGrid.Visibility = Visibility.Visible;

            string updateCheckInfo;
            if (state == TrackerState.Processing)
            {
                // The shown queue size is count minus index plus one, and at least 1. For count 5,
                // index 2 gives 4 "packages queued", index 5 gives 1 "package queued", and index 6
                // clamps 0 up to 1.
                int currentIndex = (count - index) + 1;

                if (currentIndex <= 0)
                {
                    currentIndex = 1;
                }

                if (currentIndex == 1)
                {
                    updateCheckInfo = string.Format("Checking for updates ({0} package queued)", currentIndex);
                }
                else
                {
                    updateCheckInfo = string.Format("Checking for updates ({0} packages queued)", currentIndex);
                }
            }
            else
            {
                // Any non-idle state other than Processing shows the text without a queue size.
                updateCheckInfo = "Checking for updates";
            }

            statusLabel.Content = updateCheckInfo;
        }

        private void OpenUpdateCheckingSettings(object sender, RoutedEventArgs e)
        {
            stateMonitor.TryShowCheckForUpdatesSettings();
        }

        private void ShowOnlineHelp(object sender, RoutedEventArgs e)
        {
            shellService.Value.OpenUri(JalvaDorSettings.HelpOnlineUri);
        }

        private void ReportIssue(object sender, RoutedEventArgs e)
        {
            shellService.Value.OpenUri(JalvaDorSettings.ReportIssueUri);
        }
    }
}

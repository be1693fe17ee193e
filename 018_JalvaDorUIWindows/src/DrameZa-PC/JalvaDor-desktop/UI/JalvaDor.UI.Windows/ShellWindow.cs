namespace App.Shell
{
    [System.ComponentModel.Composition.ExportAttribute()]
    internal sealed partial class ShellWindow : System.Windows.Window, System.IDisposable, System.Windows.Markup.IComponentConnector {
        
        [System.ComponentModel.Composition.ImportAttribute()]
        private JalvaDor.Contracts.Shell.Clipboard.IClipboardWatcherService clipboardWatcher;
        
        private JalvaDor.Contracts.Shell.IShellService shellService;
        
        private System.Action contentRenderedAction;
        
        [System.ComponentModel.Composition.ImportAttribute()]
        private JalvaDor.Contracts.Shell.IBackgroundOperationsUIService backgroundOperationUI;
        
        private System.EventHandler<ObjectEventArgs> closeTabRequested;
        
        [System.ComponentModel.Composition.ImportAttribute()]
        private JalvaDor.Contracts.Shell.Settings.IShellSettingsService settings;
        
        private bool settingsLoaded;
        
        private System.Nullable<System.Windows.Point> pendingLocation;
        
        private bool jumpListInitialized;
        
        private System.Windows.WindowState lastWindowState;
        
        internal System.Windows.Controls.Grid rootGrid;
        
        internal System.Windows.Controls.ColumnDefinition leftColumn;
        
        internal System.Windows.Controls.Grid operationsGrid;
        
        internal System.Windows.Controls.Menu mainMenu;
        
        internal System.Windows.Controls.Grid updaterHost;
        
        internal System.Windows.Controls.TabControl leftTabs;
        
        internal System.Windows.Controls.GridSplitter leftSplitter;
        
        internal System.Windows.Controls.TabControl mainTabs;
        
        internal System.Windows.Controls.GridSplitter rightSplitter;
        
        internal System.Windows.Controls.TabControl rightTabs;
        
        private bool _contentLoaded;
        
        [System.ComponentModel.Composition.ImportingConstructorAttribute()]
        public ShellWindow(JalvaDor.Contracts.Shell.IShellService service, AutomaticUpdateService updateService) {
            this.InitializeComponent();
            this.shellService = service;
            shellService.AcquireApplicationLifetime();
            this.InitializeUpdater(updateService);
            shellService.Idle += new System.EventHandler(this.OnIdle);
            this.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
            this.Unloaded += new System.Windows.RoutedEventHandler(this.OnUnloaded);
            UpdateOperationsVisibility();
        }
        
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            if (Dialogs.AppEnvironment.UseGlobalListener) {
                JalvaDor.UI.Windows.Utilities.Input.WindowListeningService.RegisterGlobalListener(new JalvaDor.UI.Windows.Utilities.Input.HookWndProcDelegate(this.OnGlobalWindowMessage));
            }
        }
        
        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e) {
            if (Dialogs.AppEnvironment.UseGlobalListener) {
                JalvaDor.UI.Windows.Utilities.Input.WindowListeningService.UnregisterGlobalListener(new JalvaDor.UI.Windows.Utilities.Input.HookWndProcDelegate(this.OnGlobalWindowMessage));
            }
        }
        
        private bool OnGlobalWindowMessage(ref System.Windows.Forms.Message message) {
            const int WmSettingChange = 0x001A;
            const int WmThemeChanged = 0x031A;
            const int WmDwmCompositionChanged = 0x031E;
            int msg = message.Msg;
            if (msg == WmSettingChange || msg == WmThemeChanged || msg == WmDwmCompositionChanged) {
                this.UpdateOperationsVisibility();
            }
            return false;
        }
        
        private void UpdateOperationsVisibility() {
            operationsGrid.Visibility = (Dialogs.AppEnvironment.IsEnabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
        }
        
        private wyDay.Controls.AutomaticUpdater CreateUpdater(AutomaticUpdateService updateService) {
            wyDay.Controls.AutomaticUpdater updater = new wyDay.Controls.AutomaticUpdater();
            System.ComponentModel.ISupportInitialize initialize = updater;
            initialize.BeginInit();
            ((System.Windows.FrameworkElement)(updater)).Height = 100.0;
            ((System.Windows.FrameworkElement)(updater)).Width = 1.0;
            ((System.Windows.FrameworkElement)(updater)).HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            ((System.Windows.UIElement)(updater)).Visibility = System.Windows.Visibility.Hidden;
            updateService.Configure(updater);
            this.updaterHost.Children.Add(updater);
            initialize.EndInit();
            if (updater.ClosingForInstall) {
                this.Dispatcher.BeginInvoke(new System.Action(this.CloseWindow));
                return null;
            }
            return updater;
        }
        
        private void InitializeUpdater(AutomaticUpdateService updateService) {
            UpdaterHolder holder = new UpdaterHolder();
            holder.Updater = this.CreateUpdater(updateService);
            if ((holder.Updater != null)) {
                this.contentRenderedAction = holder.Run;
            }
        }
        
        protected override void OnContentRendered(System.EventArgs e) {
            base.OnContentRendered(e);
            System.Action action = this.contentRenderedAction;
            if ((action != null)) {
                this.contentRenderedAction = null;
                action.Invoke();
            }
        }
        
        public void Dispose() {
            this.contentRenderedAction = null;
            if ((shellService != null)) {
                this.shellService.Idle -= new System.EventHandler(this.OnIdle);
            }
        }
        
        protected override void OnSourceInitialized(System.EventArgs e) {
            base.OnSourceInitialized(e);
            this.LoadSettings();
            System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle).WorkingArea;
            System.Windows.Rect bounds = new System.Windows.Rect((workingArea.X / JalvaDor.UI.Windows.Presentation.Utilities.WindowUtilities.PixelsPerDip), (workingArea.Y / JalvaDor.UI.Windows.Presentation.Utilities.WindowUtilities.PixelsPerDip), (workingArea.Width / JalvaDor.UI.Windows.Presentation.Utilities.WindowUtilities.PixelsPerDip), (workingArea.Height / JalvaDor.UI.Windows.Presentation.Utilities.WindowUtilities.PixelsPerDip));
            if ((this.Width > bounds.Width)) {
                this.Width = bounds.Width;
            }
            if (((this.Left < bounds.Left) 
                        || ((this.Left + this.Width) 
                        > bounds.Right))) {
                this.Left = bounds.Left;
            }
            if ((this.Height > bounds.Height)) {
                this.Height = bounds.Height;
            }
            if (((this.Top < bounds.Top) 
                        || ((this.Top + this.Height) 
                        > bounds.Bottom))) {
                this.Top = bounds.Top;
            }
            clipboardWatcher.Start();
        }
        
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            if ((this.backgroundOperationUI != null)) {
                bool cancel;
                this.backgroundOperationUI.ShowExitAndCancelAllOperationsUI(out cancel);
                e.Cancel = cancel;
            }
            base.OnClosing(e);
            if ((!(e.Cancel) && (this.clipboardWatcher != null))) {
                this.clipboardWatcher.Stop();
            }
        }
        
        protected override void OnPreviewMouseUp(System.Windows.Input.MouseButtonEventArgs e) {
            if ((e.ChangedButton == System.Windows.Input.MouseButton.Middle)) {
                System.Windows.Controls.TabItem tab = e.Source as System.Windows.Controls.TabItem;
                if ((((tab != null) 
                            && this.mainTabs.IsAncestorOf(tab)) 
                            && this.CanCloseTab())) {
                    ObjectEventArgs args = new ObjectEventArgs();
                    args.SetValue(tab.Tag);
                    this.RaiseCloseTab(args);
                }
            }
            base.OnPreviewMouseUp(e);
        }
        
        public void AddCloseTabHandler(System.EventHandler<ObjectEventArgs> handler) {
            System.EventHandler<ObjectEventArgs> current = this.closeTabRequested;
            System.EventHandler<ObjectEventArgs> previous;
            do {
                previous = current;
                System.EventHandler<ObjectEventArgs> combined = ((System.EventHandler<ObjectEventArgs>)(System.Delegate.Combine(previous, handler)));
                current = System.Threading.Interlocked.CompareExchange(ref this.closeTabRequested, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        
        public void RemoveCloseTabHandler(System.EventHandler<ObjectEventArgs> handler) {
            System.EventHandler<ObjectEventArgs> current = this.closeTabRequested;
            System.EventHandler<ObjectEventArgs> previous;
            do {
                previous = current;
                System.EventHandler<ObjectEventArgs> remaining = ((System.EventHandler<ObjectEventArgs>)(System.Delegate.Remove(previous, handler)));
                current = System.Threading.Interlocked.CompareExchange(ref this.closeTabRequested, remaining, previous);
            }
            while ((object)current != (object)previous);
        }
        
        private void RaiseCloseTab(ObjectEventArgs e) {
            System.EventHandler<ObjectEventArgs> handler = this.closeTabRequested;
            if ((handler != null)) {
                handler.Invoke(this, e);
            }
        }
        
        private void OnCloseTabExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            ObjectEventArgs args = new ObjectEventArgs();
            args.SetValue(e.Parameter);
            this.RaiseCloseTab(args);
        }
        
        private void OnCloseTabCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = this.CanCloseTab();
        }
        
        private bool CanCloseTab() {
            return true;
        }
        
        private void SelectAdjacentTab(System.Windows.Controls.TabControl tabs, bool forward) {
            if ((tabs.Items.Count == 0)) {
                return;
            }
            if ((tabs.SelectedIndex == -1)) {
                tabs.SelectedIndex = 0;
                return;
            }
            if (forward) {
                if ((tabs.SelectedIndex == (tabs.Items.Count - 1))) {
                    tabs.SelectedIndex = 0;
                    return;
                }
                tabs.SelectedIndex++;
                return;
            }
            if ((tabs.SelectedIndex == 0)) {
                tabs.SelectedIndex = (tabs.Items.Count - 1);
                return;
            }
            tabs.SelectedIndex--;
        }
        
        private void OnMainTabsPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (((e.Key == System.Windows.Input.Key.Tab) 
                        && ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) 
                        != System.Windows.Input.ModifierKeys.None))) {
                this.SelectAdjacentTab(this.mainTabs, ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) 
                                == System.Windows.Input.ModifierKeys.None));
                e.Handled = true;
            }
        }
        
        private void OnLeftTabsPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (((e.Key == System.Windows.Input.Key.Tab) 
                        && ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) 
                        != System.Windows.Input.ModifierKeys.None))) {
                this.SelectAdjacentTab(this.leftTabs, ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) 
                                == System.Windows.Input.ModifierKeys.None));
                e.Handled = true;
            }
        }
        
        private void OnRightTabsPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (((e.Key == System.Windows.Input.Key.Tab) 
                        && ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) 
                        != System.Windows.Input.ModifierKeys.None))) {
                this.SelectAdjacentTab(this.rightTabs, ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) 
                                == System.Windows.Input.ModifierKeys.None));
                e.Handled = true;
            }
        }
        
        private void LoadSettings() {
            try {
                string size = this.settings.GetValue(ResourceStrings.GetString(1711094721));
                if ((size != null)) {
                    System.Windows.Size parsedSize = System.Windows.Size.Parse(size);
                    this.Width = parsedSize.Width;
                    this.Height = parsedSize.Height;
                }
                string location = this.settings.GetValue(ResourceStrings.GetString(1711094740));
                if ((location != null)) {
                    System.Windows.Point parsedLocation = System.Windows.Point.Parse(location);
                    this.Left = parsedLocation.X;
                    this.Top = parsedLocation.Y;
                }
                string state = this.settings.GetValue(ResourceStrings.GetString(1711094783));
                if ((state != null)) {
                    System.Windows.WindowState parsedState = ((System.Windows.WindowState)(System.Enum.Parse(typeof(System.Windows.WindowState), state)));
                    this.WindowState = parsedState;
                }
            }
            catch {
            }
            string columnWidth = this.settings.GetValue(ResourceStrings.GetString(1711094661));
            if ((columnWidth != null)) {
                this.leftColumn.Width = new System.Windows.GridLength(double.Parse(columnWidth));
            }
            this.settingsLoaded = true;
        }
        
        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            if (!this.settingsLoaded) {
                return;
            }
            if ((this.WindowState != System.Windows.WindowState.Normal)) {
                return;
            }
            this.settings.SetValue(ResourceStrings.GetString(1711094721), e.NewSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        
        private void OnLocationChanged(object sender, System.EventArgs e) {
            if (!this.settingsLoaded) {
                return;
            }
            this.pendingLocation = new System.Windows.Point(this.Left, this.Top);
        }
        
        private void OnIdle(object sender, System.EventArgs e) {
            if (this.pendingLocation.HasValue) {
                if ((this.WindowState == System.Windows.WindowState.Normal)) {
                    this.settings.SetValue(ResourceStrings.GetString(1711094740), this.pendingLocation.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    this.pendingLocation = null;
                }
            }
            if (!this.jumpListInitialized) {
                this.InitializeJumpList();
                this.jumpListInitialized = true;
            }
        }
        
        private void InitializeJumpList() {
            if (Microsoft.WindowsAPICodePack.Taskbar.JumpList.IsAvailable) {
                this.PopulateJumpList();
            }
        }
        
        private void OnStateChanged(object sender, System.EventArgs e) {
            System.Windows.WindowState state = this.WindowState;
            if ((state == System.Windows.WindowState.Minimized)) {
                state = this.lastWindowState;
            }
            else {
                this.lastWindowState = state;
            }
            if (this.settingsLoaded) {
                this.settings.SetValue(ResourceStrings.GetString(1711094783), state.ToString());
            }
        }
        
        private void OnLeftTabsSizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            if (!this.settingsLoaded) {
                return;
            }
            this.settings.SetValue(ResourceStrings.GetString(1711094661), this.leftColumn.Width.Value.ToString());
        }
        
        protected override void OnClosed(System.EventArgs e) {
            base.OnClosed(e);
            this.shellService.RevokeApplicationLifetime();
        }
        
        private void OnRootGridSizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            this.UpdateLeftColumnMaxWidth();
        }
        
        private void UpdateLeftColumnMaxWidth() {
            double maxWidth = (this.rootGrid.ActualWidth - 200.0);
            if ((maxWidth >= 200.0)) {
                this.leftColumn.MaxWidth = maxWidth;
            }
        }
        
        private void PopulateJumpList() {
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(ResourceStrings.GetString(1711094713), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
                case 1:
                this.SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnSizeChanged);
                this.LocationChanged += new System.EventHandler(this.OnLocationChanged);
                this.StateChanged += new System.EventHandler(this.OnStateChanged);
                return;
                case 2:
                this.rootGrid = ((System.Windows.Controls.Grid)(target));
                this.rootGrid.SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnRootGridSizeChanged);
                return;
                case 3:
                this.leftColumn = ((System.Windows.Controls.ColumnDefinition)(target));
                return;
                case 4:
                this.operationsGrid = ((System.Windows.Controls.Grid)(target));
                return;
                case 5:
                this.mainMenu = ((System.Windows.Controls.Menu)(target));
                return;
                case 6:
                this.updaterHost = ((System.Windows.Controls.Grid)(target));
                return;
                case 7:
                this.leftTabs = ((System.Windows.Controls.TabControl)(target));
                this.leftTabs.SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnLeftTabsSizeChanged);
                this.leftTabs.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnLeftTabsPreviewKeyDown);
                return;
                case 8:
                this.leftSplitter = ((System.Windows.Controls.GridSplitter)(target));
                return;
                case 9:
                this.mainTabs = ((System.Windows.Controls.TabControl)(target));
                this.mainTabs.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnMainTabsPreviewKeyDown);
                return;
                case 10:
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.OnCloseTabExecuted);
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.OnCloseTabCanExecute);
                return;
                case 11:
                this.rightSplitter = ((System.Windows.Controls.GridSplitter)(target));
                return;
                case 12:
                this.rightTabs = ((System.Windows.Controls.TabControl)(target));
                this.rightTabs.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnRightTabsPreviewKeyDown);
                return;
            }
            this._contentLoaded = true;
        }
        
        private void CloseWindow() {
            this.Close();
        }
        
        private sealed partial class UpdaterHolder {
            
            public wyDay.Controls.AutomaticUpdater Updater;
        }
    }
}

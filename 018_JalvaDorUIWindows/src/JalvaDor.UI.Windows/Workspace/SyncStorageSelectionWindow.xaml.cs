/*
 * Lists the synchronized-storage providers from a SyncOptions view model and records the one the
 * user connects to as its sync ID. Setting ViewModel fills ProviderList with ProviderItem rows and
 * preselects the first row, or the row matching an existing sync ID. On load, an existing sync ID
 * is moved into _previousSyncId, cleared on the view model and the title changed, so closing
 * without Connect leaves no sync ID. Accept may run the provider's own configuration step, then
 * stores the new ID. This order relies on ViewModel being set before the window loads.
 */
namespace Dialogs
{
    using JalvaDor.Contracts.Data.Storage.Synchronized;
    using JalvaDor.Contracts.Shell;
    using JalvaDor.Contracts.Workspace.Sync;
    using JalvaDor.Windows.Contracts.UI.Images;
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Lets the user choose the storage used for workspace synchronization.
    /// </summary>
    internal sealed partial class SyncStorageSelectionWindow : Window
    {
        /// <summary>
        /// Sync ID present when the window loaded. Accept compares it with the chosen provider to
        /// recognize a reconnect to the same provider.
        /// </summary>
        private Guid? _previousSyncId;
        private SyncOptions _viewModel;

        /// <summary>
        /// Both imports are filled by MEF composition; the shell service is Lazy, so it is resolved
        /// only when the help link is clicked.
        /// </summary>
        [Import]
        private IImageSourceFactory _imageSourceFactory = null;

        [Import]
        private Lazy<IShellService> _shellService = null;

        public SyncStorageSelectionWindow()
        {
            this.InitializeComponent();
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.ViewModel;

            // Runs only when a sync ID already exists; setting it to null means Cancel or close
            // leaves the view model with no sync ID.
            if (viewModel != null && viewModel.GetSyncId().HasValue)
            {
                this.Title = ResourceStrings.GetString(1711098446);
                this._previousSyncId = viewModel.GetSyncId();
                viewModel.SetSyncId(null);
            }
        }

        public SyncOptions ViewModel
        {
            get
            {
                return this._viewModel;
            }
            set
            {
                if (ReferenceEquals(this._viewModel, value))
                    return;

                this._viewModel = value;

                // ToArray builds every row now, so the length check and the lookup below use the
                // same objects the grid shows.
                var items = this._viewModel
                    .GetProviders()
                    .Select(this.CreateProviderItem)
                    .ToArray();

                this.ProviderList.ItemsSource = items;

                if (items.Length != 0)
                {
                    var selectedItem = items[0];

                    // With an existing sync ID, the matching row is preselected. If no row
                    // matches, FirstOrDefault gives null, nothing is selected and Connect stays
                    // disabled.
                    if (this._viewModel.GetSyncId().HasValue)
                        selectedItem = items.FirstOrDefault(this.IsCurrentSyncProvider);

                    this.ProviderList.SelectedItem = selectedItem;

                    if (selectedItem != null)
                        this.ProviderList.ScrollIntoView(selectedItem);
                }

                // Also runs for an empty list, so Connect is disabled when there is nothing to
                // pick.
                this.UpdateConnectButton();
            }
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnConnectButtonClick(object sender, RoutedEventArgs e)
        {
            this.Accept();
        }

        private void Accept()
        {
            // The cast assumes a row is selected; callers check SelectedItem or rely on the
            // Connect button being disabled without one.
            var provider = ((ProviderItem)this.ProviderList.SelectedItem).Provider;
            var configurableProvider = provider as IWorkspaceSyncConfigurableProvider;

            if (configurableProvider != null)
            {
                // This window is passed as owner so any dialog the provider opens is parented to
                // it.
                var parameters = new WorkspaceSyncProviderConfigurationParameters { DialogOwner = this };

                // If Configure returns false, the whole dialog closes with false and the sync ID
                // stays unset.
                if (!configurableProvider.Configure(parameters))
                {
                    this.DialogResult = false;
                    return;
                }

                // Reconnecting to the provider in use at load also enables sync: previous ID X and
                // chosen provider X calls SetEnabled(true), while a different provider does not.
                // Non-configurable providers skip this step.
                if (this._previousSyncId.HasValue && this._previousSyncId.Value == provider.ID)
                    this.ViewModel.SetEnabled(true);
            }

            // Reached by non-configurable providers and by configurable ones whose configuration
            // succeeded.
            this.ViewModel.SetSyncId(provider.ID);
            this.DialogResult = true;
        }

        private void OnCloseCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void UpdateConnectButton()
        {
            // Connect is enabled only while a row is selected.
            this.ConnectButton.IsEnabled = this.ProviderList.SelectedValue != null;
        }

        private void OnProviderListSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            this.UpdateConnectButton();
        }

        private void OnProviderListPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter accepts the selected row and is always marked handled, so the grid does not
            // also process the key.
            if (e.Key == Key.Return)
            {
                if (this.ProviderList.SelectedItem != null)
                    this.Accept();
                e.Handled = true;
            }

            // Home and End select the first and last rows and move the keyboard cursor there;
            // other keys pass through.
            if (this.ProviderList.Items.Count > 0)
            {
                object item = null;

                if (e.Key == Key.Home)
                    item = this.ProviderList.Items[0];
                else if (e.Key == Key.End)
                    item = this.ProviderList.Items[this.ProviderList.Items.Count - 1];

                if (item != null)
                {
                    this.ProviderList.SelectedItem = this.ProviderList.CurrentItem = item;
                    e.Handled = true;
                }
            }
        }

        private void OnProviderListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click accepts.
            if (e.ChangedButton != MouseButton.Left)
                return;

            if (this.ProviderList.SelectedItem != null)
                this.Accept();
        }

        private void OnHelpHyperlinkClick(object sender, RoutedEventArgs e)
        {
            // First use of the Lazy shell service; it opens the help address.
            this._shellService.Value.OpenUri(ResourceStrings.GetString(1711098472));
        }

        private ProviderItem CreateProviderItem(ISynchronizedStorageProvider provider)
        {
            var result = new ProviderItem();

            result.Id = provider.ID;
            // Image and name are read from the provider's metadata under fixed resource keys; the
            // name entry must be a string or the cast throws.
            result.Image = this._imageSourceFactory.GetImageSource(provider.Metadata[ResourceStrings.GetString(1711096606)]);
            result.Name = (string)provider.Metadata[ResourceStrings.GetString(1711093089)];
            result.Provider = provider;

            return result;
        }

        private bool IsCurrentSyncProvider(ProviderItem item)
        {
            // Reads the current sync ID again for each row and compares Guid values.
            var syncId = this._viewModel.GetSyncId();

            if (!syncId.HasValue)
                return false;

            return item.Id == syncId.Value;
        }

        /// <summary>
        /// Grid row that pairs the display values with the provider object Accept needs.
        /// </summary>
        private sealed class ProviderItem
        {
            private object _image;
            private string _name;
            private Guid _id;
            private ISynchronizedStorageProvider _provider;

            public object Image
            {
                get { return this._image; }
                set { this._image = value; }
            }

            public string Name
            {
                get { return this._name; }
                set { this._name = value; }
            }

            public Guid Id
            {
                get { return this._id; }
                set { this._id = value; }
            }

            public ISynchronizedStorageProvider Provider
            {
                get { return this._provider; }
                set { this._provider = value; }
            }
        }
    }
}

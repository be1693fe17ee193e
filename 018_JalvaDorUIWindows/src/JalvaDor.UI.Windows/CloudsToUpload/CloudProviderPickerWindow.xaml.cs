/*
 * Shows a modal list of cloud providers taken from a NewProjectOptions object and writes the
 * chosen one back into it. Setting Provider fills the CloudList grid with CloudItem rows built by
 * CreateCloudItem. It then selects and scrolls to the first row and refreshes the Select button.
 * The Select button, Enter in the list and a left double-click all go through Accept, which stores
 * the row's StorageTypeID on the options object and closes the dialog with a true result. Cancel
 * and the close command close it with false. CreateCloudItem reads _imageSourceFactory, so MEF
 * composition must fill that import before Provider is set.
 */
namespace Dialogs
{    
    using JalvaDor.Contracts.Cloud.Support;
    using JalvaDor.Windows.Contracts.UI.Images;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    internal sealed partial class CloudProviderPickerWindow : Window
    {
        /// <summary>
        /// Options object shown by the dialog; it supplies the providers and receives the chosen
        /// cloud type ID.
        /// </summary>
        private NewProjectOptions _provider;

        /// <summary>
        /// Filled by MEF composition, not by the constructor, and stays null until the window's
        /// imports are satisfied.
        /// </summary>
        [Import]
        private IImageSourceFactory _imageSourceFactory = null;

        public CloudProviderPickerWindow()
        {
            this.InitializeComponent();
            // Focus is moved only once the window has loaded, when its elements are in the visual
            // tree.
            this.Loaded += this.OnLoaded;
        }

        public NewProjectOptions Provider
        {
            get
            {
                return this._provider;
            }
            set
            {
                // Assigning the same instance again skips rebuilding the list and resetting the
                // selection.
                if (ReferenceEquals(this._provider, value))
                    return;

                this._provider = value;
                // Select is lazy, so CreateCloudItem runs when the grid enumerates ItemsSource,
                // not at this assignment.
                this.CloudList.ItemsSource = this._provider
                    .GetProviders()
                    .Select(this.CreateCloudItem);

                // The first row becomes the default choice, so Select is enabled as soon as the
                // dialog opens.
                var firstItem = this.CloudList.Items[0];

                this.CloudList.SelectedItem = firstItem;
                this.CloudList.ScrollIntoView(firstItem);
                this.UpdateSelectButton();
            }
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnSelectButtonClick(object sender, RoutedEventArgs e)
        {
            this.Accept();
        }

        private void Accept()
        {
            // SelectedItem is cast straight to CloudItem, so each caller first checks that a row
            // is selected or relies on the Select button being disabled without one.
            this.Provider.SetSelectedCloudTypeID(((CloudItem)this.CloudList.SelectedItem).StorageTypeID);
            this.DialogResult = true;
        }

        private void OnCloseCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void UpdateSelectButton()
        {
            // Select stays disabled while no row is selected, so the button never reaches Accept
            // with a null selection.
            this.SelectButton.IsEnabled = this.CloudList.SelectedValue != null;
        }

        private void OnCloudListSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            this.UpdateSelectButton();
        }

        private void OnCloudListPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter accepts the current row and is always marked handled, so the grid does not
            // also process the key.
            if (e.Key == Key.Return)
            {
                if (this.CloudList.SelectedItem != null)
                    this.Accept();
                e.Handled = true;
            }

            // Home and End jump to the first and last rows. Setting CurrentItem as well as
            // SelectedItem keeps the keyboard cursor on the selected row. Other keys pass through
            // untouched.
            if (this.CloudList.Items.Count > 0)
            {
                object item = null;

                if (e.Key == Key.Home)
                    item = this.CloudList.Items[0];
                else if (e.Key == Key.End)
                    item = this.CloudList.Items[this.CloudList.Items.Count - 1];

                if (item != null)
                {
                    this.CloudList.SelectedItem = this.CloudList.CurrentItem = item;
                    e.Handled = true;
                }
            }
        }

        private void OnCloudListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click accepts; double-clicks with other buttons are ignored.
            if (e.ChangedButton != MouseButton.Left)
                return;

            if (this.CloudList.SelectedItem != null)
                this.Accept();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the next focusable element in tab order, so the dialog can
            // be used from the keyboard right away.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private CloudItem CreateCloudItem(ICloudSupportProvider provider)
        {
            // Copies the three values the grid needs: StorageTypeID for Accept, and Image and Name
            // for display.
            var result = new CloudItem();

            result.StorageTypeID = provider.CloudTypeID;
            result.Image = _imageSourceFactory.GetImageSource(provider.CloudImage);
            result.Name = provider.CloudName;

            return result;
        }

        /// <summary>
        /// Row object bound to the grid. It raises no change notifications, so edits made after a
        /// row is shown are not reflected.
        /// </summary>
        private sealed class CloudItem
        {
            private object _image;
            private string _name;
            private string _storageTypeID;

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

            public string StorageTypeID
            {
                get { return this._storageTypeID; }
                set { this._storageTypeID = value; }
            }
        }
    }
}

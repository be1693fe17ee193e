/*
 * A WPF modal dialog that collects a new directory's name and an Amazon region, then resolves the
 * new directory's node id under a given parent node. The imported services are filled by MEF
 * composition, and SetCreationParameters must run before the dialog is used: it resolves the
 * context-info provider, fills the region list and sets the Create button state. On OK the name is
 * validated, the absolute path is built from the parent's path, and the resulting id and the
 * chosen region are written back into the same parameters object before closing with true. Any
 * exception is shown in a message box and closes the dialog with false.
 */
namespace Dialogs.NewFolder
{
    using JalvaDor.Amazon.Contracts.Region;
    using JalvaDor.Contracts.FileBulkOperations;
    using JalvaDor.Contracts.FileSystem;
    using JalvaDor.Windows.Contracts.Ui.MessageBox;
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for FileSystemBrowserNewDlg.xaml
    /// </summary>
    internal sealed partial class NewDirectoryDialog : Window
    {
        [Import]
        private IFileSystemContextInfoProviderService fileSystemContextInfoProviderService = null;

        /// <summary>
        /// Resolved from the parameters' connection string in SetCreationParameters; ButtonOk_Click
        /// dereferences it, so it stays null until then.
        /// </summary>
        private IFileSystemContextInfoProvider fileSystemContextInfoProvider = null;

        private DirectoryCreationParameters directoryCreationParameters = null;

        [Import]
        private IAmazonRegionService amazonRegionService = null;

        [Import]
        private IFileSystemProviderService fileSystemProviderService = null;

        [Import]
        private JalvaDor.Windows.Contracts.Ui.MessageBox.IMessageBoxUIService messageBoxUIService = null;

        public NewDirectoryDialog()
        {
            InitializeComponent();
            // Once the window loads, keyboard focus moves to the first focusable control.
            Loaded += (s, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public DirectoryCreationParameters GetCreationParameters()
        {
            return directoryCreationParameters;
        }

        public void SetCreationParameters(DirectoryCreationParameters value)
        {
            // Passing the same instance again skips re-resolving the provider and resetting the
            // region selection.
            if (ReferenceEquals(directoryCreationParameters, value))
            {
                return;
            }
            directoryCreationParameters = value;
            fileSystemContextInfoProvider = fileSystemContextInfoProviderService.GetFileSystemContextInfoProvider(
                directoryCreationParameters.StorageConnectionString);

            LocationComboBox.DisplayMemberPath = "Name";
            // SelectedValue becomes the region's ConnectionString, which the OK handler stores as
            // the "Region" annotation.
            LocationComboBox.SelectedValuePath = "ConnectionString";
            LocationComboBox.ItemsSource = amazonRegionService.Regions;
            LocationComboBox.SelectedIndex = 0;

            // Enables Create only if the name box already holds text.
            OnDirectoryPropertiesChanged();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name is checked as a directory name under the parent node; an invalid result
                // shows its message and leaves the dialog open for another try.
                var validationResult = fileSystemContextInfoProvider.ValidateFileSystemNodeName(
                    new FileSystemNodeNameValidationParameters()
                    {
                        NodeName = NameTextBox.Text,
                        NodeType = FileSystemNodeType.Directory,
                        ParentContainerId = GetCreationParameters().ParentFileNodeId
                    });

                if (!validationResult.IsValid)
                {
                    messageBoxUIService.Show(this, validationResult.Message, "File System Browser",
                        MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                    return;
                }

                var fileSystemProvider = fileSystemProviderService.GetFileSystemProvider(
                    this.GetCreationParameters().StorageConnectionString);

                var parentPath = fileSystemProvider.GetNodeById(
                    this.GetCreationParameters().ParentFileNodeId,
                    FileSystemNodeProperties.Path).Path;
                var directoryPath = fileSystemProvider.GetAbsolutePathFromRelativePath(parentPath, NameTextBox.Text);
                var directoryId = fileSystemProvider.GetNodeIdFromPath(directoryPath, FileSystemNodeType.Directory);

                // The results go into the object returned by GetCreationParameters, so the caller
                // reads them from the instance it passed in.
                GetCreationParameters().DirectoryFileNodeId = directoryId;
                // If the region list is empty, SelectedValue is null, and the exception from
                // ToString is reported by the catch below.
                GetCreationParameters().Annotations["Region"] = LocationComboBox.SelectedValue.ToString();
            }
            catch (Exception err)
            {
                // A failure in validation, lookup or path resolution closes the dialog as
                // cancelled rather than keeping it open.
                messageBoxUIService.Show(this, err.Message, "File System Browser", MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                DialogResult = false;
                return;
            }

            DialogResult = true;
        }

        private void CommandCancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnDirectoryPropertiesChanged()
        {
            // Only emptiness is checked here; the full name rules are applied when OK is pressed.
            CreateButton.IsEnabled = !string.IsNullOrEmpty(NameTextBox.Text);
        }

        private void DirName_TextChanged(object sender, TextChangedEventArgs e)
        {
            OnDirectoryPropertiesChanged();
        }
    }

}

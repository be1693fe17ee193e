// Missing from the first commit: the code-behind of the Google bucket creation dialog that DirectoryCreationUiFactory
// opens (for the top level only). It checks the name, sets the new node's ID and hands the location and storage class
// to BucketProvisioner under the annotations it reads.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Contracts;
using JalvaDor.Google.Contracts.FileSystem;

namespace CloudConnection
{
    internal sealed partial class DirectoryCreationDialog : Window
    {
        [Import]
        private IGoogleFileSystemService _fileSystemService = null;

        private DirectoryCreationParameters _parameters;

        public DirectoryCreationDialog()
        {
            InitializeComponent();
        }

        public void mv(DirectoryCreationParameters parameters)
        {
            _parameters = parameters;
            LocationComboBox.ItemsSource = Enum.GetValues(typeof(BucketLocation));
            LocationComboBox.SelectedIndex = 0;
            StorageClassComboBox.ItemsSource = Enum.GetValues(typeof(StorageClass));
            StorageClassComboBox.SelectedIndex = 0;
            CreateButton.IsEnabled = false;
        }

        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CreateButton.IsEnabled = NameTextBox.Text.Length != 0;
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string error = _fileSystemService.GetContextInfoProvider(_parameters.Project).ValidateFileSystemNodeName(
                    new FileSystemNodeNameValidationParameters
                    {
                        NodeName = NameTextBox.Text,
                        NodeType = FileSystemNodeType.Container,
                        ParentID = _parameters.ParentFileNodeID
                    });
                if (error != null)
                {
                    MessageBox.Show(this, error, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var provider = (IFileSystemProvider)_fileSystemService.GetProvider(_parameters.Project);
                string parentPath = provider.GetNodeByID(_parameters.ParentFileNodeID, FileSystemNodeProperties.Path).Path;
                string path = provider.GetAbsolutePathFromRelativePath(parentPath, NameTextBox.Text);
                _parameters.DirectoryFileNodeID = provider.GetNodeIDFromPath(path, FileSystemNodeType.Container);
                _parameters.Annotations[GoogleStorageProperty.FileOperationBucketLocation] = (BucketLocation)LocationComboBox.SelectedItem;
                _parameters.Annotations[GoogleStorageProperty.FileOperationBucketStorageClass] = (StorageClass)StorageClassComboBox.SelectedItem;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                DialogResult = false;
                return;
            }

            DialogResult = true;
        }
    }
}

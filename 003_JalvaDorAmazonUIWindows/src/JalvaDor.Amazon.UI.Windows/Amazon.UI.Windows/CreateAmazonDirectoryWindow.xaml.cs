/*
 * A WPF dialog that collects a directory name and a region for a directory-creation request. The
 * caller must pass a parameters object through SetCreationParameters before the dialog is used.
 * That call gets the context info provider from the lazily imported file system service and fills
 * the region list. On Create, the name is validated and the new directory's node ID is derived
 * from the parent's path. The ID and the chosen region are written back into the same parameters
 * object, and DialogResult reports the outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.Region;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Language;
using JalvaDor.Contracts.Language.LookupKeys;
using JalvaDor.UI.Windows.Presentation;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace DirectoryCreation
{
    /// <summary>
    /// Interaction logic for CreateAmazonDirectoryWindow.xaml
    /// </summary>
    internal sealed partial class CreateDirectoryDialog : Window
    {
        // Context Info
        private IFileSystemContextInfoProvider contextInfoProvider;
        
        // Passed Parameters
        private DirectoryCreationParameters creationParameters;
        
        // Services
        [System.ComponentModel.Composition.Import]
        private IAmazonRegionService regionService;
        /// <summary>
        /// Lazy defers creating the file system service until the first Value access, which happens
        /// in SetCreationParameters.
        /// </summary>
        [System.ComponentModel.Composition.Import]
        private Lazy<IAmazonFileSystemService> fileSystemService;
        [System.ComponentModel.Composition.Import]
        private IMessageBoxService messageBoxService;

        // Constructor
        public CreateDirectoryDialog()
        {
            this.InitializeComponent();
          
            // Set Focus
            this.Loaded += window_Loaded;
        }

        public DirectoryCreationParameters GetCreationParameters()
        {
            return this.creationParameters;
        }

        public void SetCreationParameters(DirectoryCreationParameters value)
        {
            // Passing the instance already held does nothing, so the region selection is not reset
            // and the provider is not fetched again.
            if (ReferenceEquals(this.creationParameters, value))
            {
                return;
            }
            
            this.creationParameters = value;
            
            // Set Context Info
            this.contextInfoProvider =
                this.fileSystemService.Value.GetContextInfoProvider(this.creationParameters.Project);

            // These lookup keys name properties on the region items; the value path decides what
            // SelectedValue returns when Create is clicked.
            this.RegionComboBox.DisplayMemberPath = LookupKeys.Resource_5039;
            this.RegionComboBox.SelectedValuePath = LookupKeys.Resource_5033;
            this.RegionComboBox.ItemsSource = this.regionService.Regions;
            // Preselecting the first region gives SelectedValue a value at Create time; with an
            // empty Regions list it stays null, and the ToString call on Create throws into the
            // catch block.
            this.RegionComboBox.SelectedIndex = 0;
            
            // Sets the Create button's starting state from whatever text the name box already
            // holds.
            this.validateControls();
        }

        // Actions
        private void cancelCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
           // Do Not Create
            this.DialogResult = false;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A non-null result is the message to show; null means the provider accepts the
                // name as a container under the given parent.
                string examinationResult = this.contextInfoProvider.ValidateFileSystemNodeName(
                    new FileSystemNodeNameValidationParameters
                    {
                        NodeName = this.NameTextBox.Text,
                        NodeType = JalvaDor.Contracts.Files.FileSystem.Provider.FileSystemNodeType.Container,
                        ParentID = this.GetCreationParameters().ParentFileNodeID
                    });
                if (examinationResult != null)
                {
                    this.messageBoxService.Show(
                        this,
                        examinationResult,
                        LookupKeys.Resource_5050,
                        MessageBoxUIButton.OK,
                        MessageBoxUIImage.Error);
                    // DialogResult is left unset here, so the dialog stays open and the user can
                    // correct the name.
                    return;
                }

                // The node ID is computed from the parent path joined with the typed name; no
                // directory is created in this method.
                var provider = this.fileSystemService.Value.GetProvider(this.GetCreationParameters().Project);
                string parentPath = provider.GetNodeByID(this.GetCreationParameters().ParentFileNodeID, FileSystemNodeProperties.Path).Path;
                string path = provider.GetAbsolutePathFromRelativePath(parentPath, this.NameTextBox.Text);
                string directoryFileNodeID = provider.GetNodeIDFromPath(path, JalvaDor.Contracts.Files.FileSystem.Provider.FileSystemNodeType.Container);
                this.GetCreationParameters().DirectoryFileNodeID = directoryFileNodeID;

                // The region is stored under a fixed annotation key, replacing any value already
                // there.
                this.GetCreationParameters().Annotations[LookupKeys.Resource_5054] = this.RegionComboBox.SelectedValue.ToString();
            }
            catch (Exception ex)
            {
                // Unlike a validation failure, any exception closes the dialog with a false result
                // after showing its message.
                this.messageBoxService.Show(
                    this,
                    ex.Message,
                    LookupKeys.Resource_5050,
                    MessageBoxUIButton.OK,
                    MessageBoxUIImage.Error);
                
                this.DialogResult = false;
                return;
            }
            
            this.DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Do not create
            this.DialogResult = false;
        }

        // Validation
        private void validateControls()
        {
            // Only emptiness is checked here; names made only of spaces still reach the provider's
            // validation on Create.
            this.CreateButton.IsEnabled =
                !String.IsNullOrEmpty(this.NameTextBox.Text);
        }

        private void directoryNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.validateControls();
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // After loading, focus moves to the next element in tab order, so the user can type
            // without clicking first.
            MoveFocus(
              new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}

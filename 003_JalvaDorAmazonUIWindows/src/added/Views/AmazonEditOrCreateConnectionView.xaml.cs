// Missing from the first commit: the code-behind of the Amazon connection dialog that CloudConnectionUIProvider opens.
// It shows the connection's name and keys and writes them back into the project as the connection service reads them;
// Test tries a copy of the connection with the fields written into it, through ConnectionTestWindow as Azure's and FTP's dialogs do.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.Cloud.Connection.Testing;
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.Projects;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace DirectoryCreation
{
    internal sealed partial class AmazonEditOrCreateConnectionView : Window
    {
        private const string ProjectTypePropertyName = "JalvaDor.ProjectType";
        private const string ProjectTypeName = "JalvaDor.Amazon.Project";
        private const string ConnectionStringPropertyName = "ConnectionString";

        [Import]
        private IAmazonConnectionService _connectionService = null;

        [Import]
        private ICloudConnectionTestingUIService _testingService = null;

        [Import]
        private IMessageBoxService _messageBoxService = null;

        private ProjectEditState _parameters;

        public AmazonEditOrCreateConnectionView()
        {
            InitializeComponent();
        }

        public void SetParameters(ProjectEditState parameters)
        {
            _parameters = parameters;
            var project = parameters.Project();

            NameTextBox.Text = project.Name;
            if (parameters.Mode() == EditOrCreateConnectionMode.Edit && _connectionService.IsProjectValid(project))
            {
                var data = _connectionService.GetConnectionData(project);
                AccessKeyTextBox.Text = data.AccessKey;
                SecretAccessKeyBox.Password = data.SecretAccessKey;
                UseSslCheckBox.IsChecked = data.UseSsl;
                ServiceUrlTextBox.Text = data.ServiceUrl;
            }

            ValidateControls();
        }

        private void ValidateControls()
        {
            OkButton.IsEnabled = TestButton.IsEnabled =
                NameTextBox.Text.Trim().Length != 0 &&
                AccessKeyTextBox.Text.Trim().Length != 0 &&
                SecretAccessKeyBox.Password.Length != 0;
        }

        private void Field_TextChanged(object sender, RoutedEventArgs e)
        {
            if (_parameters != null)
                ValidateControls();
        }

        private void Apply(IProject project)
        {
            var data = new AmazonConnectionData
            {
                AccessKey = AccessKeyTextBox.Text.Trim(),
                SecretAccessKey = SecretAccessKeyBox.Password,
                UseSsl = UseSslCheckBox.IsChecked == true,
                ServiceUrl = ServiceUrlTextBox.Text.Trim().Length == 0 ? null : ServiceUrlTextBox.Text.Trim()
            };

            project.Name = NameTextBox.Text.Trim();
            project.SetProperty(ProjectTypePropertyName, ProjectTypeName);
            project.SetProperty(ConnectionStringPropertyName, _connectionService.MakeConnectionString(data));
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            IProject project = _parameters.Project().Clone();
            Apply(project);
            var result = _testingService.ShowConnectionTestingUI(new CloudConnectionTestingParameters { Project = project, UIOwner = this, ConnectionService = _connectionService });
            if (result.StopReason == CloudConnectionTestingStopReason.Success)
                _messageBoxService.Show(this, "Test completed successfully!", "Connection Testing Results", MessageBoxUIButton.OK, MessageBoxUIImage.Information);
            else if (result.StopReason == CloudConnectionTestingStopReason.Failure)
                _messageBoxService.Show(this, "Test failed. " + result.Message, "Connection Testing Results", MessageBoxUIButton.OK, MessageBoxUIImage.Error);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Apply(_parameters.Project());
            _parameters.IsConfirmed(true);
            DialogResult = true;
        }
    }
}

// Missing from the first commit: the code-behind of the Amazon connection dialog that CloudConnectionUIProvider opens.
// It shows the connection's name and keys and writes them back into the project as the connection service reads them.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;

namespace DirectoryCreation
{
    internal sealed partial class AmazonEditOrCreateConnectionView : Window
    {
        private const string ProjectTypePropertyName = "JalvaDor.ProjectType";
        private const string ProjectTypeName = "JalvaDor.Amazon.Project";
        private const string ConnectionStringPropertyName = "ConnectionString";

        [Import]
        private IAmazonConnectionService _connectionService = null;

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
            OkButton.IsEnabled =
                NameTextBox.Text.Trim().Length != 0 &&
                AccessKeyTextBox.Text.Trim().Length != 0 &&
                SecretAccessKeyBox.Password.Length != 0;
        }

        private void Field_TextChanged(object sender, RoutedEventArgs e)
        {
            if (_parameters != null)
                ValidateControls();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var data = new AmazonConnectionData
            {
                AccessKey = AccessKeyTextBox.Text.Trim(),
                SecretAccessKey = SecretAccessKeyBox.Password,
                UseSsl = UseSslCheckBox.IsChecked == true,
                ServiceUrl = ServiceUrlTextBox.Text.Trim().Length == 0 ? null : ServiceUrlTextBox.Text.Trim()
            };

            var project = _parameters.Project();
            project.Name = NameTextBox.Text.Trim();
            project.SetProperty(ProjectTypePropertyName, ProjectTypeName);
            project.SetProperty(ConnectionStringPropertyName, _connectionService.MakeConnectionString(data));

            _parameters.IsConfirmed(true);
            DialogResult = true;
        }
    }
}

// Missing from the first commit: the code-behind of the Google connection dialog that CloudConnectionUIProvider opens.
// It shows the connection's name and settings and writes them back into the project as GoogleConnectionService reads them;
// Test tries a copy of the connection with the fields written into it, so that Cancel keeps the connection as it was.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.Connection;

namespace CloudConnection
{
    internal sealed partial class EditOrCreateConnectionDialog : Window
    {
        [Import]
        private IGoogleConnectionService _connectionService = null;

        private ProjectState _state;

        public EditOrCreateConnectionDialog()
        {
            InitializeComponent();
        }

        public void SetContext(ProjectState state)
        {
            _state = state;
            var project = state.GetProject();

            NameTextBox.Text = project.Name;
            if (state.GetHandle() == ConnectionEditMode.ModeEdit && _connectionService.IsProjectValid(project))
            {
                var data = _connectionService.GetConnectionData(project);
                ProjectIDTextBox.Text = data.ProjectID;
                OAuthRadioButton.IsChecked = data.IsOpenAuth;
                AccessKeyTextBox.Text = data.AccessKey;
                SecretKeyBox.Password = data.SecretKey;
                ClientIDTextBox.Text = data.ClientID;
                ClientSecretBox.Password = data.ClientSecret;
                UseSslCheckBox.IsChecked = data.UseSsl;
                EndpointTextBox.Text = data.Endpoint;
            }

            ValidateControls();
        }

        private void ValidateControls()
        {
            bool oauth = OAuthRadioButton.IsChecked == true;
            AccessKeyTextBox.IsEnabled = SecretKeyBox.IsEnabled = !oauth;
            ClientIDTextBox.IsEnabled = ClientSecretBox.IsEnabled = oauth;
            bool ready = NameTextBox.Text.Trim().Length != 0 && ProjectIDTextBox.Text.Trim().Length != 0 &&
                (oauth
                    ? ClientIDTextBox.Text.Trim().Length != 0 && ClientSecretBox.Password.Length != 0
                    : AccessKeyTextBox.Text.Trim().Length != 0 && SecretKeyBox.Password.Length != 0);
            OkButton.IsEnabled = TestButton.IsEnabled = ready;
        }

        private void Field_Changed(object sender, RoutedEventArgs e)
        {
            if (_state != null)
                ValidateControls();
        }

        private void Apply(IProject project)
        {
            var data = new GoogleConnectionData
            {
                ProjectID = ProjectIDTextBox.Text.Trim(),
                Authentication = OAuthRadioButton.IsChecked == true ? GoogleAuthenticationType.OAuth2 : GoogleAuthenticationType.AccessKeys,
                AccessKey = AccessKeyTextBox.Text.Trim(),
                SecretKey = SecretKeyBox.Password,
                ClientID = ClientIDTextBox.Text.Trim(),
                ClientSecret = ClientSecretBox.Password,
                UseSsl = UseSslCheckBox.IsChecked == true,
                Endpoint = EndpointTextBox.Text.Trim().Length == 0 ? null : EndpointTextBox.Text.Trim()
            };

            project.Name = NameTextBox.Text.Trim();
            project.SetProperty(StringTable.GetString(-2010399047), StringTable.GetString(-2010399145));
            project.SetProperty(StringTable.GetString(-2010399012), _connectionService.MakeConnectionString(data));
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            IProject project = _state.GetProject().Clone();
            Apply(project);
            try
            {
                _connectionService.Test(project);
                MessageBox.Show(this, "The connection works.", Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Apply(_state.GetProject());
            _state.SetIsReady(true);
            DialogResult = true;
        }
    }
}

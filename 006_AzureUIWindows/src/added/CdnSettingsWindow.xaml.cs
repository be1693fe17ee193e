// Missing from the first commit: the CDN settings window the connection dialog opens ("CDN Settings..."),
// in its plainest working form: the CDN endpoint and the public access level of new containers.
using System.Windows;
using Microsoft.WindowsAzure.Storage.Blob;

namespace App.Connections
{
    internal sealed partial class CdnSettingsWindow : Window
    {
        private ContainerAccessSettings settings;

        public CdnSettingsWindow()
        {
            InitializeComponent();
            accessLevelBox.ItemsSource = new[] { BlobContainerPublicAccessType.Off, BlobContainerPublicAccessType.Container, BlobContainerPublicAccessType.Blob };
        }

        public void SetSettings(ContainerAccessSettings value)
        {
            settings = value;
            cdnEndpointBox.Text = value.GetContainerName();
            accessLevelBox.SelectedItem = value.GetPublicAccess();
            cdnEndpointBox.IsEnabled = !value.GetIsEnabled(); // the dialog sets it from "Use development storage", which has no CDN
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            settings.SetContainerName(cdnEndpointBox.Text);
            settings.SetPublicAccess((BlobContainerPublicAccessType)accessLevelBox.SelectedItem);
            DialogResult = true;
        }
    }
}

// Missing from the first commit: the window the public link menu opens (IAzurePublicLinkUIService), in its plainest
// working form: the kind of link (auto, public container, shared access signature) and the link the provider's
// IAzurePublicLinkService makes for the node, to copy.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink;

namespace App.Connections
{
    internal sealed partial class PublicLinkDialog : Window
    {
        [Import]
        private IAzurePublicLinkService publicLinkService = null;

        private AzurePublicLinkRetrievalConfiguration configuration;

        public PublicLinkDialog()
        {
            InitializeComponent();
            modeBox.ItemsSource = Enum.GetValues(typeof(AzurePublicLinkRetrievalMode));
        }

        public void SetConfiguration(AzurePublicLinkRetrievalConfiguration value)
        {
            configuration = value;
            modeBox.SelectedItem = value.Mode;
        }

        private async void ModeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (configuration == null || modeBox.SelectedItem == null)
                return;
            configuration.Mode = (AzurePublicLinkRetrievalMode)modeBox.SelectedItem;
            copyButton.IsEnabled = false;
            try
            {
                linkBox.Text = await publicLinkService.GetPublicLinkAsync(configuration);
                copyButton.IsEnabled = true;
            }
            catch (Exception ex)
            {
                linkBox.Text = ex.Message;
            }
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(linkBox.Text);
        }
    }
}

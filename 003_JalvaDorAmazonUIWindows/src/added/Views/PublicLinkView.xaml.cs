// Missing from the first commit: the code-behind of the link window that AmazonPublicLinkUIService opens.
// It asks IAmazonPublicLinkService for the object's link in the chosen mode and lets the user copy it.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Amazon.Contracts.PublicLink;

namespace DirectoryCreation
{
    internal sealed partial class PublicLinkView : Window
    {
        [Import]
        private IAmazonPublicLinkService _publicLinkService = null;

        private AmazonPublicLinkRetrievalConfiguration _configuration;

        public PublicLinkView()
        {
            InitializeComponent();
        }

        public void SetConfiguration(AmazonPublicLinkRetrievalConfiguration configuration)
        {
            _configuration = configuration;
            ModeComboBox.SelectedIndex = (int)configuration.Mode;
        }

        private async void ModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_configuration == null)
                return;

            _configuration.Mode = (AmazonPublicLinkRetrievalMode)ModeComboBox.SelectedIndex;
            LinkTextBox.Text = string.Empty;
            CopyButton.IsEnabled = false;
            try
            {
                LinkTextBox.Text = await _publicLinkService.GetPublicLinkAsync(_configuration);
                CopyButton.IsEnabled = !string.IsNullOrEmpty(LinkTextBox.Text);
            }
            catch (Exception ex)
            {
                LinkTextBox.Text = ex.Message;
            }
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(LinkTextBox.Text);
        }
    }
}

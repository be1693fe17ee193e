using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.ProductInformation;

namespace Dialogs
{
    /// <summary>
    /// Interaction logic for WindowForAbout.xaml
    /// </summary>
    internal sealed partial class AboutWindow : Window
    {
        [Import]
        private IProductInformationService _productInformationService;

        /// <summary>
        /// Lazy defers creating the shell service until the first link click reads Value.
        /// </summary>
        [Import]
        private Lazy<IShellService> _shellService;

        public AboutWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Throws if the home or support URL is relative or malformed, since new Uri rejects both.
        /// </summary>
        public void LoadProductInfo()
        {
            this.versionText.Text = ResourceStrings.GetString(1711093134) + this._productInformationService.InformationalVersion;
            this.copyrightText.Text = this._productInformationService.Copyright;
            this.homeLink.NavigateUri = new Uri(this._productInformationService.HomeUrl);
            this.supportLink.NavigateUri = new Uri(this._productInformationService.SupportUrl);
        }

        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            // On a modal window, setting DialogResult closes it; true here, false for the close
            // command.
            this.DialogResult = true;
        }

        private void HandleHyperlinkNavigationRequest(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            _shellService.Value.OpenUri(e.Uri.AbsoluteUri);
        }

        private void HandleHyperlinkNavigationRequestRedirect(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            _shellService.Value.OpenUri(e.Uri.AbsoluteUri);
        }

        private void HandleWindowClosingRequest(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

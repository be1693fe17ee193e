/*
 * Shows the details of an unrecognized SSL certificate from an FtpSslVerifierUIArgs object and
 * writes the user's decision back into that same object. A caller passes the args to SetArgs,
 * which fills the controls, and then shows the window; each button handler sets flags on the args
 * and closes the dialog through DialogResult.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using JalvaDor.Ftp.Contracts.UI;

namespace FtpConnectionUI
{
    /// <summary>
    /// Interaction logic for SslCertificateWarningWindow.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal sealed partial class SslCertificateWarningWindow : Window
    {
        private FtpSslVerifierUIArgs dataContext;

        public SslCertificateWarningWindow()
        {
            InitializeComponent();
        }

        public FtpSslVerifierUIArgs GetArgs()
        {
            return dataContext;
        }

        public void SetArgs(FtpSslVerifierUIArgs value)
        {
            // Reference comparison: passing the object already held skips refilling the controls.
            if (dataContext == value)
            {
                return;
            }

            dataContext = value;
            UpdateView();
        }

        private void UpdateView()
        {
            this.Title = ("Unknown certificate");
            hostnameTextBox.Text = dataContext.Hostname;
            subjectTextBox.Text = dataContext.Subject;
            issuerTextBox.Text = dataContext.Issuer;
            validFromTextBox.Text = dataContext.ValidFrom;
            validToTextBox.Text = dataContext.ValidTo;

            // The problem panel appears only when Problem has text; a whitespace-only value still
            // shows, as an empty trimmed line.
            if (string.IsNullOrEmpty(dataContext.Problem))
            {
                problemBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                problemBorder.Visibility = Visibility.Visible;
                this.problemTextBlock.Text = dataContext.Problem.Trim();
            }

            addIssuerButton.Visibility = dataContext.ShowAddIssuerToTrustedCaStoreButton
                ? Visibility.Visible : Visibility.Collapsed;
        }

        private void this_CommandBinding_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            // Unlike the Cancel button, this command leaves Accepted unchanged, so it keeps
            // whatever value the caller gave it.
            this.DialogResult = false;
        }

        private void this_Cancel(object sender, RoutedEventArgs e)
        {
            this.dataContext.Accepted = false;
            this.DialogResult = false;
        }

        private void this_Accepted(object sender, RoutedEventArgs e)
        {
            this.dataContext.Accepted = true;
            this.DialogResult = true;
        }

        private void this_AddCertAuthToTrustedCaStore(object sender, RoutedEventArgs e)
        {
            // Adding the issuer also counts as accepting, so both flags become true and
            // DialogResult is true.
            this.dataContext.AddIssuerCertificateAuthothorityToTrustedCaStore = true;
            this.dataContext.Accepted = true;
            this.DialogResult = true;
        }
    }
}

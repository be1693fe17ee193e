// Missing from the first commit: the code of the "Advanced..." dialog that FtpProjectEditWindow opens with a copy of
// its FtpProxySettings (Model), which it takes back when the dialog returns true. FtpProxySettings keeps its fields'
// first-commit names: UseSsl holds "binary", KeepAlive "passive", ProxyScript the private key, ProxyRealm its passphrase.
using System.Windows;
using System.Windows.Input;

namespace FtpConnectionUI
{
    internal sealed partial class FtpSettingsDialog : Window
    {
        private FtpProxySettings model;

        public FtpSettingsDialog()
        {
            InitializeComponent();
        }

        public FtpProxySettings Model()
        {
            return this.model;
        }

        public void Model(FtpProxySettings value)
        {
            this.model = value;
            this.proxyTypeComboBox.SelectedValue = value.GetProxyType();
            this.proxyHostTextBox.Text = value.GetProxyHost();
            this.proxyPortTextBox.Text = value.GetProxyPort().ToString();
            this.proxyLoginTextBox.Text = value.GetProxyUser();
            this.proxyPasswordBox.Password = value.GetProxyPassword() ?? string.Empty;
            this.binaryCheckBox.IsChecked = value.GetUseSsl();
            this.passiveCheckBox.IsChecked = value.GetKeepAlive();
            this.timeoutTextBox.Text = value.GetTimeoutSeconds().ToString();
            this.privateKeyTextBox.Text = value.GetProxyScript();
            this.passphraseBox.Password = value.GetProxyRealm() ?? string.Empty;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            int port, timeout;
            if (!int.TryParse(this.proxyPortTextBox.Text, out port) || port < 0)
            {
                this.proxyPortTextBox.Focus();
                return;
            }

            if (!int.TryParse(this.timeoutTextBox.Text, out timeout) || timeout < 0)
            {
                this.timeoutTextBox.Focus();
                return;
            }

            if (this.proxyTypeComboBox.SelectedValue != null)
            {
                this.model.SetProxyType((Rebex.Net.FtpProxyType)this.proxyTypeComboBox.SelectedValue);
            }

            this.model.SetProxyHost(this.proxyHostTextBox.Text);
            this.model.SetProxyPort(port);
            this.model.SetProxyUser(this.proxyLoginTextBox.Text);
            this.model.SetProxyPassword(this.proxyPasswordBox.Password);
            this.model.SetUseSsl(this.binaryCheckBox.IsChecked == true);
            this.model.SetKeepAlive(this.passiveCheckBox.IsChecked == true);
            this.model.SetTimeoutSeconds(timeout);
            this.model.SetProxyScript(this.privateKeyTextBox.Text);
            this.model.SetProxyRealm(this.passphraseBox.Password);
            this.DialogResult = true;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { FileName = this.privateKeyTextBox.Text };
            if (dialog.ShowDialog(this) == true)
            {
                this.privateKeyTextBox.Text = dialog.FileName;
            }
        }

        private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

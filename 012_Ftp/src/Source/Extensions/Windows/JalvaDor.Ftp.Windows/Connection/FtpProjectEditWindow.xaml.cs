/*
 * Shows a WPF dialog that edits a connection project held by an EditOrCreateState. SetEditor loads
 * the project into text boxes, check boxes, the SSL mode combo box and a separate settings object,
 * and OK writes them back. Typing in the host box splits the text into scheme, credentials, host
 * and port, fills and locks the matching fields, and updates mHostPath, the suggested name and the
 * validation flags. UpdateValidation enables OK and Test from those flags, while
 * UpdateOKCancelCommand keeps SSL mode, SFTP and single sign-on consistent. Pasting tidies URLs,
 * and dropping data loads an imported project into the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Ftp.Contracts;
using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Ftp.Contracts.Support;
using JalvaDor.Contracts.Cloud.Connection.Testing;
using JalvaDor.Windows.Contracts.UI.MessageBox;
using JalvaDor.UI.Windows.Presentation.Validation;

namespace FtpConnectionUI
{
    /// <summary>
    /// Interaction logic for FtpProjectEditWindow.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal sealed partial class FtpProjectEditWindow : Window
    {
        #region Fields and Properties

        /// <summary>
        /// Resolved only when Test is clicked, then handed to the testing UI as its connection
        /// service.
        /// </summary>
        [Import]
        private Lazy<IFtpConnectionService> mFtpConnectionService;

        /// <summary>
        /// Fills the imports of the advanced settings dialog before that dialog is shown.
        /// </summary>
        [Import]
        private IComponentCompositionService mCompositionService;

        /// <summary>
        /// Holds the settings that have no direct control on this window. RefreshView loads it,
        /// ApplyView and StoreView read it, and the advanced dialog edits a clone that is copied
        /// back only on confirmation.
        /// </summary>
        private FtpProxySettings mViewModel = new FtpProxySettings();

        /// <summary>
        /// The editing session. Its project is the source for RefreshView and the target of
        /// HandleOk, and its mode picks the title and turns automatic naming on or off.
        /// </summary>
        private EditOrCreateState mHost;

        [Import]
        private ICloudConnectionTestingUIService mTestingService;

        [Import]
        private IMessageBoxService mMessageBoxService;

        /// <summary>
        /// Set by UpdateHostAndPath when the host text supplied the port. A true value disables the
        /// port box.
        /// </summary>
        private bool mIsPortValid;

        /// <summary>
        /// True when the host text supplied the login. A true value disables the login box.
        /// </summary>
        private bool mIsLoginValid;

        /// <summary>
        /// True when the host text supplied the password. A true value disables the password box.
        /// </summary>
        private bool mIsPasswordValid;

        private bool mIsHostPortValid;

        /// <summary>
        /// Turns false for an unrecognised scheme, a bad port or a host name that cannot be parsed,
        /// and this disables both OK and Test. It starts true so that a fresh dialog is not
        /// flagged.
        /// </summary>
        private bool mIsHostPathValid = true;

        /// <summary>
        /// The host left after the scheme, the credentials and the port are removed. ApplyView
        /// saves it as the project host, and StoreView compares against it.
        /// </summary>
        private string mHostPath;

        /// <summary>
        /// Set once the user types in the name box, after which UpdateName stops replacing the
        /// name.
        /// </summary>
        private bool mName_BeingEdited;

        /// <summary>
        /// True while UpdateName writes the name box. The resulting TextChanged then neither counts
        /// as a user edit nor revalidates.
        /// </summary>
        private bool mDoNotTouchName;

        #endregion

        #region Constructors

        [Import]
        private Lazy<IFtpCloudSupportService> mFtpCloudSupportService;
        /// <summary>
        /// Its providers decide drag-over effects and perform the import on drop.
        /// </summary>
        [Import]
        private Lazy<ICloudConnectionImportService> mConnectionImporter;

        public FtpProjectEditWindow()
        {
            InitializeComponent();

            // Adding the paste handler on Loaded and removing it on Unloaded ties it to the
            // window's time in the visual tree.
            this.Loaded += HandleLoad;
            this.Unloaded += HandleUnload;
        }

        #endregion

        #region Events Handling

        void HandleLoad(object sender, RoutedEventArgs e)
        {
            // MoveFocus only works correctly when control is fully loaded.
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            // Pastes into the host box are routed through this_Paste so that URLs are normalised
            // first.
            DataObject.AddPastingHandler(this.hostTextBox, this_Paste);
        }

        void HandleUnload(object sender, RoutedEventArgs e)
        {
            DataObject.RemovePastingHandler(this.hostTextBox, this_Paste);
        }

        public EditOrCreateState GetEditor()
        {
            return this.mHost;
        }

        /// <summary>
        /// Assigning the same instance again returns early, so typed edits survive. A new instance
        /// overwrites every control through RefreshView.
        /// </summary>
        public void SetEditor(EditOrCreateState value)
        {
            if (this.mHost == value)
            {
                return;
            }

            this.mHost = value;
            RefreshView(this.mHost.GetProject());
        }

        /// <summary>
        /// Copies a project into the controls and mHost into nothing: the project's own object is
        /// left untouched. OnDrop also calls this with an imported project.
        /// </summary>
        private void RefreshView(IProject project)
        {
            { this.hostTextBox.Text = project.GetHost(); }
            this.loginTextBox.Text = project.GetLogin();
            this.passwordTextBox.Text = project.GetPassword();
            this.portTextBox.Text = project.GetPort().ToString();

            this.mViewModel.SetProxyScript(project.GetPrivateKey());
            this.mViewModel.SetProxyRealm(project.GetPassphrase());
            this.mViewModel.SetProxyEnabled(project.GetIsSftp());
            this.mViewModel.SetUseSsl(project.GetIsBinary());
            this.mViewModel.SetKeepAlive(project.GetIsPassive());
            this.mViewModel.SetTimeoutSeconds(project.GetTimeout());
            this.mViewModel.SetProxyHost(project.GetProxyHost());
            this.mViewModel.SetProxyUser(project.GetProxyLogin());
            this.mViewModel.SetProxyPassword(project.GetProxyPassword());
            this.mViewModel.SetProxyType(project.GetProxyType());
            this.mViewModel.SetProxyPort(project.GetProxyPort());

            this.sslModeComboBox.SelectedValue = project.GetSslMode();
            this.singleSignOnCheckBox.IsChecked = project.GetIsSingleSignOn();
            // Read back from the view model just set, so the check box and the settings object
            // agree.
            this.sftpCheckBox.IsChecked = this.mViewModel.GetProxyEnabled();

            if ((this.mHost.GetEditor()) == (EditOrCreateConnectionMode.Create))
            {
                this.Title = ("Create FTP Connection");
            }
            else
            {
                this.Title = ("Edit FTP Connection");
            }

            this.nameTextBox.Text = (project.Name);

            // Run last so that enabled states and error marks reflect the values just loaded.
            UpdateValidation();
            UpdateOKCancelCommand();
        }

        private void this_Paste(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.Text, true))
            {
                return;
            }

            string result;
            var newText = e.SourceDataObject.GetData(DataFormats.Text) as string;
            if (string.IsNullOrEmpty(newText))
            {
                return;
            }

            try
            {
                string scheme = null;

                var schemeIndex = newText.IndexOf("://");
                // A "://" at index 0 yields no scheme.
                if (schemeIndex > 0)
                {
                    scheme = newText.Substring(0, schemeIndex);

                    if (!Uri.CheckSchemeName(scheme))
                        scheme = null;
                }

                // Clearing Path drops the directory. UriBuilder throws on text it cannot parse,
                // and the catch then pastes the raw text.
                var u = new UriBuilder(newText) { Path = null };
                result = u.Uri.AbsoluteUri ?? string.Empty;

                if (scheme == null && !string.IsNullOrEmpty(u.Scheme))
                {
                    string schemePrefix = u.Scheme + "://";
                    if (result.StartsWith(schemePrefix))
                        result = result.Remove(0, schemePrefix.Length);
                }

                result = result.TrimEnd('\\', '/');
            }
            catch
            {
                result = newText;
            }

            if (string.IsNullOrEmpty(result))
            {
                return;
            }

            // Cancelling the default paste and assigning SelectedText replaces the current
            // selection with the normalised text.
            e.CancelCommand();
            hostTextBox.SelectedText = result;
        }

        void HandleCancel(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal dialog and reports a cancel.
            this.DialogResult = false;
        }

        /// <summary>
        /// Writes the controls into the given project. The host comes from mHostPath rather than
        /// the raw box, so the scheme, credentials and port are excluded. A port that cannot be
        /// converted is saved as 0.
        /// </summary>
        private void ApplyView(IProject project)
        {
            project.SetHost(mHostPath);
            project.SetPort(ConvertPort(this.portTextBox.Text));
            project.SetLogin(this.loginTextBox.Text);
            project.SetPassword(this.passwordTextBox.Text);

            project.SetIsBinary(this.mViewModel.GetUseSsl());
            project.SetIsPassive(this.mViewModel.GetKeepAlive());
            project.SetTimeout(this.mViewModel.GetTimeoutSeconds());
            project.SetProxyHost(this.mViewModel.GetProxyHost());
            project.SetProxyLogin(this.mViewModel.GetProxyUser());
            project.SetProxyPassword(this.mViewModel.GetProxyPassword());
            project.SetProxyType(this.mViewModel.GetProxyType());
            project.SetProxyPort(this.mViewModel.GetProxyPort());
            // Assumes a selection exists and that the single sign-on box holds true or false,
            // because both casts depend on it.
            project.SetSslMode(((Rebex.Net.SslMode)sslModeComboBox.SelectedValue));
            project.SetIsSftp(this.mViewModel.GetProxyEnabled());
            project.SetIsSingleSignOn(singleSignOnCheckBox.IsChecked.Value);
            project.SetPrivateKey(this.mViewModel.GetProxyScript());
            project.SetPassphrase(this.mViewModel.GetProxyRealm());
        }

        /// <summary>
        /// When StoreView finds no difference, the dialog closes with true but SetConfirmed is not
        /// called. Otherwise the same project instance is updated, renamed, handed back and
        /// confirmed.
        /// </summary>
        void HandleOk(object sender, RoutedEventArgs e)
        {
            if (!StoreView())
            {
                DialogResult = true;
                return;
            }

            IProject project = this.mHost.GetProject();
            ApplyView(project);
            project.Name = this.nameTextBox.Text;
            this.mHost.SetProject(project);
            this.mHost.SetConfirmed(true);
            DialogResult = true;
        }

        /// <summary>
        /// Returns true at the first value whose control differs from the stored project, using the
        /// same pairings as ApplyView. Any field added to ApplyView needs a matching check here, or
        /// an edit to only that field would not be confirmed.
        /// </summary>
        private bool StoreView()
        {
            if (this.mHost.GetProject().GetHost() != this.mHostPath)
            {
                return true;
            }

            if (this.mHost.GetProject().GetPort() != this.ConvertPort(this.portTextBox.Text))
            {
                return true;
            }

            if (this.mHost.GetProject().GetLogin() != this.loginTextBox.Text)
            {
                return true;
            }

            if (this.mHost.GetProject().GetPassword() != this.passwordTextBox.Text)
            {
                return true;
            }

            if (this.mHost.GetProject().GetIsBinary() != this.mViewModel.GetUseSsl())
            {
                return true;
            }

            if (this.mHost.GetProject().GetIsPassive() != this.mViewModel.GetKeepAlive())
            {
                return true;
            }

            if (this.mHost.GetProject().GetTimeout() != this.mViewModel.GetTimeoutSeconds())
            {
                return true;
            }

            if (this.mHost.GetProject().GetProxyHost() != this.mViewModel.GetProxyHost())
            {
                return true;
            }

            if (this.mHost.GetProject().GetProxyLogin() != this.mViewModel.GetProxyUser())
            {
                return true;
            }

            if (this.mHost.GetProject().GetProxyPassword() != this.mViewModel.GetProxyPassword())
            {
                return true;
            }

            if (this.mHost.GetProject().GetProxyType() != this.mViewModel.GetProxyType())
            {
                return true;
            }

            if (this.mHost.GetProject().GetProxyPort() != this.mViewModel.GetProxyPort())
            {
                return true;
            }

            if (this.mHost.GetProject().GetSslMode() != (Rebex.Net.SslMode)(this.sslModeComboBox.SelectedValue))
            {
                return true;
            }

            if (this.mHost.GetProject().GetIsSftp() != this.mViewModel.GetProxyEnabled())
            {
                return true;
            }

            if (this.mHost.GetProject().GetIsSingleSignOn() != this.singleSignOnCheckBox.IsChecked.Value)
            {
                return true;
            }

            if (this.mHost.GetProject().GetPrivateKey() != this.mViewModel.GetProxyScript())
            {
                return true;
            }

            if (this.mHost.GetProject().GetPassphrase() != this.mViewModel.GetProxyRealm())
            {
                return true;
            }

            if (this.mHost.GetProject().Name != this.nameTextBox.Text)
            {
                return true;
            }

            return false;
        }

        private void this_CommandBinding_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// True when another item in the same solution folder already has this name, compared
        /// case-sensitively. The project itself is excluded by reference. A null name or a parent
        /// that is not a folder gives false.
        /// </summary>
        private bool NameExists(string name)
        {
            if (name == null)
                return false;

            var parent = this.mHost.GetProject().Parent as ISolutionFolder;

            if (parent == null)
                return false;

            return parent.Items.OfType<ISolutionItem>().Any(itm => itm != this.mHost.GetProject() && itm.Name == name);
        }

        private void mTest_Button_ClickHandler(object sender, RoutedEventArgs e)
        {
            // Tests a clone, so that trying settings never changes the project being edited.
            IProject project = this.mHost.GetProject().Clone();
            this.ApplyView(project);
            project.Name = (this.nameTextBox.Text);

            var testingResult = mTestingService.ShowConnectionTestingUI(new CloudConnectionTestingParameters
            {
                Project = project,
                UIOwner = this,
                ConnectionService = mFtpConnectionService.Value
            });

            // Success and Failure show a message, a cancel is silent, and any other stop reason
            // throws.
            switch (testingResult.StopReason)
            {
                case CloudConnectionTestingStopReason.Success:
                    mMessageBoxService.Show(this, "Test connection - Successfully completed", "Connection test", MessageBoxUIButton.OK, MessageBoxUIImage.Information);
                    break;
                case CloudConnectionTestingStopReason.Failure:
                    mMessageBoxService.Show(this, "Test connection failed\n\n" + testingResult.Message, "Connection test", MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                    break;
                case CloudConnectionTestingStopReason.Cancel:
                    break;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// The dialog edits a clone of the settings, so cancelling it leaves mViewModel unchanged.
        /// The clone is copied back only when ShowDialog returns true.
        /// </summary>
        private void mAdvancedSettings_Button_ClickHandler(object sender, RoutedEventArgs e)
        {
            FtpSettingsDialog window = new FtpSettingsDialog();
            mCompositionService.SatisfyImportsOnce(window);

            var viewModel = mViewModel.Clone();
            window.Model(viewModel);
            window.Owner = this;

            if ((bool)window.ShowDialog())
            {
                this.mViewModel.CopyFrom(viewModel);
            }
        }

        /// <summary>
        /// Writes made by UpdateName are excluded from counting as a user edit by the
        /// mDoNotTouchName guard.
        /// </summary>
        private void mName_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!mDoNotTouchName)
            {
                mName_BeingEdited = true;
            }

            UpdateValidation();
        }

        private void UpdateHostAndPath(object sender, TextChangedEventArgs e)
        {
            mIsPortValid = false;
            mIsLoginValid = false;
            mIsPasswordValid = false;
            mIsHostPortValid = false;
            mIsHostPathValid = true;

            string ftpHostAndPath = this.hostTextBox.Text;

            // A recognised scheme fixes the SSL mode: None for ftp, Implicit for ftps, and None
            // with SFTP enabled for sftp.
            if (ftpHostAndPath.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
            {
                this.mIsHostPortValid = true;
                this.sslModeComboBox.SelectedValue = (Rebex.Net.SslMode.None);
                this.sftpCheckBox.IsChecked = false;
                this.singleSignOnCheckBox.IsChecked = false;
                this.singleSignOnCheckBox.IsEnabled = false;
            }
            else if (ftpHostAndPath.StartsWith("ftps://", StringComparison.OrdinalIgnoreCase))
            {
                this.mIsHostPortValid = true;
                this.sslModeComboBox.SelectedValue = (Rebex.Net.SslMode.Implicit);
                this.sftpCheckBox.IsChecked = false;
                this.singleSignOnCheckBox.IsChecked = false;
                this.singleSignOnCheckBox.IsEnabled = false;
            }
            else if (ftpHostAndPath.StartsWith("sftp://", StringComparison.OrdinalIgnoreCase))
            {
                this.mIsHostPortValid = true;
                this.sslModeComboBox.SelectedValue = (Rebex.Net.SslMode.None);
                this.sftpCheckBox.IsChecked = true;
                this.singleSignOnCheckBox.IsEnabled = true;
                this.mViewModel.SetProxyEnabled(true);
            }

            if (this.mIsHostPortValid)
            {
                this.sslModeComboBox.IsEnabled = false;
                this.sftpCheckBox.IsEnabled = false;
            }

            int scheme_index = ftpHostAndPath.IndexOf("://");
            if (scheme_index != -1)
            {
                ftpHostAndPath = ftpHostAndPath.Substring(scheme_index + 3);
                this.mIsHostPathValid = mIsHostPortValid;
            }

            int path_index = ftpHostAndPath.IndexOf("/");
            if (path_index != -1)
            {
                string ftpHostAndPort = ftpHostAndPath.Substring(0, path_index);
                ftpHostAndPath = ftpHostAndPath.Substring(path_index + 1);

                // The text before the first "/" holds credentials. Without a ":" it is all login.
                int port_index = ftpHostAndPort.IndexOf(":");
                if (port_index == -1)
                {
                    this.mIsLoginValid = true;
                    this.loginTextBox.Text = ftpHostAndPort;
                }
                else
                {
                    this.mIsLoginValid = true;
                    this.mIsPasswordValid = true;
                    this.loginTextBox.Text = ftpHostAndPort.Substring(0, port_index);
                    this.passwordTextBox.Text = ftpHostAndPort.Substring(port_index + 1);
                }
            }

            int port_separator_index = ftpHostAndPath.IndexOf(":");
            if (port_separator_index != -1)
            {
                string port_value = ftpHostAndPath.Substring(port_separator_index + 1);
                ftpHostAndPath = ftpHostAndPath.Substring(0, port_separator_index);

                int port_number;
                // A port must parse as an integer greater than 0. Otherwise, for example with
                // "host:0" or "host:ab", the host is marked invalid and the port box is left as it
                // was.
                if (Int32.TryParse(port_value, out port_number) && (port_number > 0))
                {
                    this.mIsPortValid = true;
                    this.portTextBox.Text = port_value;

                    // CheckHostName returns Unknown for text that is not a DNS name or an IP
                    // address, such as an empty string.
                    if (Uri.CheckHostName(ftpHostAndPath) == UriHostNameType.Unknown)
                    {
                        this.mIsHostPathValid = false;
                    }
                }
                else
                {
                    this.mIsHostPathValid = false;
                }
            }
            else
            {
                if (Uri.CheckHostName(ftpHostAndPath) == UriHostNameType.Unknown)
                {
                    this.mIsHostPathValid = false;
                }
            }

            // Fields supplied by the host text are disabled so they cannot diverge from it.
            this.loginTextBox.IsEnabled = !this.mIsLoginValid;
            this.passwordTextBox.IsEnabled = !this.mIsPasswordValid;
            this.portTextBox.IsEnabled = !this.mIsPortValid;

            if (!this.mIsHostPathValid)
            {
                ManualValidation.MarkInvalid(this.hostTextBox, ("Site is incorrect"));
            }
            else
            {
                ManualValidation.ClearValidation(this.hostTextBox);
            }

            // Stored before UpdateName, which builds the name from it.
            this.mHostPath = ftpHostAndPath;
            UpdateName();
            UpdateValidation();
            UpdateOKCancelCommand();
        }

        /// <summary>
        /// Keeps the settings object in step with the check box, then reapplies the SSL and SFTP
        /// rules.
        /// </summary>
        private void mSftp_CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            this.mViewModel.SetProxyEnabled(this.sftpCheckBox.IsChecked.Value);
            UpdateOKCancelCommand();
        }

        /// <summary>
        /// Suggests a name from the host, but only when creating and only until the user edits the
        /// name. If "host" and "host1" already exist, the counter reaches 2 and the name becomes
        /// "host2".
        /// </summary>
        private void UpdateName()
        {
            if (mHost.GetEditor() != EditOrCreateConnectionMode.Create)
            {
                return;
            }

            if (mName_BeingEdited)
            {
                return;
            }

            // Stays set while the name box is written, so the resulting TextChanged skips
            // validation. The caller validates afterwards.
            mDoNotTouchName = true;

            var name = mHostPath;

            if (NameExists(name))
            {
                int cc = 1;

                while (true)
                {
                    if (!NameExists(name + cc.ToString()))
                    {
                        name += cc.ToString();
                        break;
                    }

                    ++cc;
                }
            }

            this.nameTextBox.Text = name;

            mDoNotTouchName = false;
        }

        /// <summary>
        /// Returns 0 for null text. It also returns 0 for text that is not a number or that
        /// overflows Int32, because those exceptions are swallowed.
        /// </summary>
        private int ConvertPort(string value)
        {
            int result = 0;

            try
            {
                result = Convert.ToInt32(value);
            }
            catch
            {
                // empty
            }

            return result;
        }

        private bool IsPortValid(string value)
        {
            // Nine digits at most keeps the value below Int32.MaxValue (999,999,999 against
            // 2,147,483,647), so ConvertPort cannot overflow. Zero passes this check.
            if (string.IsNullOrEmpty(value) || value.Length > 9)
                return false;

            foreach (var ch in value)
            {
                if (!char.IsDigit(ch))
                    return false;
            }

            return true;
        }

        private void UpdateValidation()
        {
            if (mDoNotTouchName)
                return;

            // Holds NameExists, so a true value means the name is a duplicate.
            bool nameIsValid = NameExists(this.nameTextBox.Text);
            bool portIsValid = IsPortValid(this.portTextBox.Text);

            // OK needs a unique, non-blank name, a valid host, a digit-only port and a non-blank
            // host. Test needs only a valid host and port.
            this.okButton.IsEnabled =
                !nameIsValid
                && !string.IsNullOrWhiteSpace(this.nameTextBox.Text)
                && this.mIsHostPathValid
                && portIsValid
                && !string.IsNullOrWhiteSpace(this.hostTextBox.Text);

            this.testButton.IsEnabled =
                this.mIsHostPathValid
                && portIsValid;

            if (nameIsValid)
            {
                ManualValidation.MarkInvalid(this.nameTextBox, "Name must be unique in current context.");
            }
            else
            {
                ManualValidation.ClearValidation(this.nameTextBox);
            }

            if (!portIsValid)
            {
                ManualValidation.MarkInvalid(this.portTextBox, "Port is incorrect");
            }
            else
            {
                ManualValidation.ClearValidation(this.portTextBox);
            }
        }
        private void mSslMode_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateOKCancelCommand();
        }

        /// <summary>
        /// Returns early when there is no SSL selection yet, or when a scheme in the host text has
        /// already fixed these controls. Otherwise, any SSL mode other than None forces SFTP off.
        /// Checking SFTP forces SSL to None, locks the combo box and allows single sign-on. With
        /// SFTP unchecked, single sign-on is cleared and disabled.
        /// </summary>
        private void UpdateOKCancelCommand()
        {
            if (this.sslModeComboBox.SelectedValue == null)
            {
                return;
            }

            if (this.mIsHostPortValid)
            {
                return;
            }

            if ((Rebex.Net.SslMode)this.sslModeComboBox.SelectedValue == Rebex.Net.SslMode.None)
            {
                this.sftpCheckBox.IsEnabled = true;
            }
            else
            {
                this.sftpCheckBox.IsChecked = false;
                this.sftpCheckBox.IsEnabled = false;
                this.mViewModel.SetProxyEnabled(false);
            }

            if (this.sftpCheckBox.IsChecked.Value)
            {
                this.sslModeComboBox.SelectedValue = Rebex.Net.SslMode.None;
                this.sslModeComboBox.IsEnabled = false;
                this.singleSignOnCheckBox.IsEnabled = true;
            }
            else
            {
                this.sslModeComboBox.IsEnabled = true;
                this.singleSignOnCheckBox.IsEnabled = false;
                this.singleSignOnCheckBox.IsChecked = false;
            }
        }

        /// <summary>
        /// Revalidates after edits to the login, password or port boxes.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateValidation();
        }

        #endregion

        #region Drag & drop

        /// <summary>
        /// Accepts the drag as a copy when any import provider supports the data object. The event
        /// is marked handled either way.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            var provider = mConnectionImporter.Value.Providers.FirstOrDefault(p => p.IsDataObjectSupported(e.Data, out _));
            if (provider != null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Imports into the edited project's parent folder with the first provider that supports
        /// the data.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            //Provider
            ICloudConnectionImportProvider provider = null;
            var parameters = new CloudConnectionImportParameters()
            {
                DataObject = e.Data,
                Parent = this.GetEditor().GetProject().Parent as ISolutionFolder
            };
            IProject project = null;

            provider = mConnectionImporter.Value.Providers.FirstOrDefault(p => p.IsDataObjectSupported(e.Data, out _));
            if (provider != null && provider.ImportFromDataObject(parameters))
            {
                // Fill project from import results
                project = parameters.Item as IProject;
            }


            // A missing provider, a failed import or an imported item that is not a project
            // rejects the drop.
            if (project == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // We have project configuration here, time to fill it to controls.
            
            RefreshView(project);
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        #endregion
    }
}

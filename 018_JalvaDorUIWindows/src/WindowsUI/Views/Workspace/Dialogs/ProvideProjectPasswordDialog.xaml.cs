/*
 * Prompts for a workspace password and records which of three outcomes the user chose (retry,
 * cancel or create new) as a resolution that the caller reads through GetResolution after the
 * dialog closes. Each handler sets the resolution first and then sets DialogResult, which closes
 * the dialog. On the first render, keyboard focus moves into the content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalvaDor.Contracts.Workspace.UI;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace Dialogs
{
    internal sealed partial class PasswordPromptWindow : Window
    {
        private WorkspacePasswordProvidingCancelledResolution? resolution;

        /// <summary>
        /// Starts true so that only the first content render moves focus. It is cleared after that
        /// render and on unload.
        /// </summary>
        private bool hasBeenShown = true;

        public PasswordPromptWindow()
        {
            InitializeComponent();
            warningIcon.Source = (ImageSource)MessageBoxImages.GetImage(MessageBoxUIImage.Warning);

            Loaded += ProvideProjectPasswordDialog_Loaded;
            Unloaded += ProvideProjectPasswordDialogOnUnloaded;
        }

        private void ProvideProjectPasswordDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // An ownerless dialog gets its own taskbar entry and centers on the screen, since it
            // has no owner window to position against.
            if (Owner == null)
            {
                ShowInTaskbar = true;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ProvideProjectPasswordDialogOnUnloaded(object sender, RoutedEventArgs e)
        {
            hasBeenShown = false;
        }

        protected override void OnContentRendered(System.EventArgs e)
        {
            if (hasBeenShown)
            {
                // Moves keyboard focus from the window itself to the first focusable element in
                // its content.
                MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }

            hasBeenShown = false;

            base.OnContentRendered(e);
        }

        public WorkspacePasswordProvidingCancelledResolution? GetResolution()
        {
            return resolution;
        }

        public void SetResolution(WorkspacePasswordProvidingCancelledResolution? value)
        {
            resolution = value;
        }

        private void OpenJalvaDor(object sender, RoutedEventArgs e)
        {
            SetResolution(WorkspacePasswordProvidingCancelledResolution.Retry);
            // Setting DialogResult closes a dialog opened with ShowDialog, and the value becomes
            // its return value.
            DialogResult = true;
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            SetResolution(WorkspacePasswordProvidingCancelledResolution.Cancel);
            DialogResult = true;
        }

        private void CreateNewInstead(object sender, RoutedEventArgs e)
        {
            SetResolution(WorkspacePasswordProvidingCancelledResolution.CreateNew);
            DialogResult = false;
        }

        private void CancelClicked(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SetResolution(WorkspacePasswordProvidingCancelledResolution.Cancel);
            // The Cancel button sets DialogResult to true but this command sets it to false, so
            // callers must rely on the resolution rather than DialogResult to tell the outcomes
            // apart.
            DialogResult = false;
        }
    }
}

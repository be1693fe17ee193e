/*
 * Modal prompt shown after providing a workspace password was cancelled, offering three ways to
 * resolve it. Each button and the close command store a resolution in Resolution and close the
 * dialog. TryAgain and MarkForRemoval close it with a true result; Ignore and the close command
 * close it with false.
 */
namespace Dialogs {
    using JalvaDor.Contracts.Workspace.UI;
    using JalvaDor.Windows.Contracts.UI.MessageBox;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    
    
    /// <summary>
    /// WorkspacePasswordPromptWindow
    /// </summary>
    internal sealed partial class WorkspacePasswordPromptWindow : System.Windows.Window {
        
        /// <summary>
        /// Lets the initial focus move happen only on the first content render, and never after the
        /// window has unloaded.
        /// </summary>
        private bool _moveFocusOnRender = true;
        
        /// <summary>
        /// WorkspacePasswordPromptWindow
        /// </summary>
        public WorkspacePasswordPromptWindow() {
            this.InitializeComponent();
            // Puts the standard warning image into the element named Icon.
            this.Icon.Source = (ImageSource)MessageBoxImages.GetImage(MessageBoxUIImage.Warning);
            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
        }
        
        /// <summary>
        /// The resolution chosen by the user.
        /// </summary>
        public Nullable<WorkspacePasswordProvidingCancelledResolution> Resolution { get; set; }
        
        private void OnLoaded(object sender, RoutedEventArgs e) {
            // With no owner window, the dialog is centered on the screen.
            if (this.Owner == null) {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
        
        private void OnUnloaded(object sender, RoutedEventArgs e) {
            this._moveFocusOnRender = false;
        }
        
        protected override void OnContentRendered(EventArgs e) {
            if (this._moveFocusOnRender) {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            // Cleared after the first render so later renders do not move focus again.
            this._moveFocusOnRender = false;
            base.OnContentRendered(e);
        }
        
        private void TryAgainButton_Click(object sender, RoutedEventArgs e) {
            this.Resolution = WorkspacePasswordProvidingCancelledResolution.TryAgain;
            this.DialogResult = true;
        }
        
        private void MarkForRemovalButton_Click(object sender, RoutedEventArgs e) {
            this.Resolution = WorkspacePasswordProvidingCancelledResolution.MarkForRemoval;
            this.DialogResult = true;
        }
        
        private void IgnoreButton_Click(object sender, RoutedEventArgs e) {
            this.Resolution = WorkspacePasswordProvidingCancelledResolution.Ignore;
            this.DialogResult = false;
        }
        
        /// <summary>
        /// Closing the window counts as Ignore.
        /// </summary>
        private void OnCloseCmdExecuted(object sender, ExecutedRoutedEventArgs e) {
            this.Resolution = WorkspacePasswordProvidingCancelledResolution.Ignore;
            this.DialogResult = false;
        }
    }
}

/*
 * Modal window that asks how to proceed when providing a workspace password was cancelled, storing
 * the choice in Resolution and closing through DialogResult. Continue maps to Skip and Replace
 * maps to SkipAll, both with a true result. Cancel and the close command map to Cancel with a
 * false result. Focus moves to the first focusable element on first render, and a window without
 * an owner is centered on screen.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JalvaDor.Contracts.Workspace.UI;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace Dialogs
{
    internal sealed partial class PasswordPromptWindow2 : Window
    {
        /// <summary>
        /// Null until a button or the close command sets it.
        /// </summary>
        private Nullable<WorkspacePasswordProvidingCancelledResolution> resolution;

        /// <summary>
        /// Keeps the focus move to the first render only, and prevents it after the window is
        /// unloaded.
        /// </summary>
        private bool moveFocusOnRender = true;

        public PasswordPromptWindow2()
        {
            InitializeComponent();
            this.Icon.Source = MessageBoxImages.GetImage(MessageBoxUIImage.Warning);
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            this.Unloaded += new RoutedEventHandler(this.OnUnloaded);
        }

        public Nullable<WorkspacePasswordProvidingCancelledResolution> Resolution
        {
            get { return this.resolution; }
            set { this.resolution = value; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (base.Owner == null)
            {
                // Without an owner window, the dialog is centered on the screen.
                base.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.moveFocusOnRender = false;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            if (this.moveFocusOnRender)
            {
                // Moves focus to the next focusable element from the window, so keyboard input
                // starts on a control.
                base.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            this.moveFocusOnRender = false;
            base.OnContentRendered(e);
        }

        private void OnContinueClick(object sender, RoutedEventArgs e)
        {
            this.Resolution = new Nullable<WorkspacePasswordProvidingCancelledResolution>(WorkspacePasswordProvidingCancelledResolution.Skip);
            // Setting DialogResult closes a window opened with ShowDialog and returns this value.
            this.DialogResult = new Nullable<bool>(true);
        }

        private void OnReplaceClick(object sender, RoutedEventArgs e)
        {
            this.Resolution = new Nullable<WorkspacePasswordProvidingCancelledResolution>(WorkspacePasswordProvidingCancelledResolution.SkipAll);
            this.DialogResult = new Nullable<bool>(true);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Resolution = new Nullable<WorkspacePasswordProvidingCancelledResolution>(WorkspacePasswordProvidingCancelledResolution.Cancel);
            this.DialogResult = new Nullable<bool>(false);
        }

        private void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing through the close command counts as a cancellation, the same as the Cancel
            // button.
            this.Resolution = new Nullable<WorkspacePasswordProvidingCancelledResolution>(WorkspacePasswordProvidingCancelledResolution.Cancel);
            this.DialogResult = new Nullable<bool>(false);
        }
    }
}

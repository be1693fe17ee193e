/*
 * Shows a WPF dialog that asks the user for answers to the prompts of a Rebex SSH authentication
 * request and writes those answers back into it. Setting the request through the one-argument
 * Request method stores it and builds one label and input row per prompt item in ResponseGrid,
 * using a PasswordBox for secret items. OK copies each answer into the matching item's Response
 * and sets DialogResult to true. Cancel or the close command marks the request cancelled and sets
 * DialogResult to false. The handlers dereference the request and the lists that BuildPrompts
 * creates, so Request has to be set first.
 */
namespace SshAuthenticationPrompts {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    
    /// <summary>
    /// Dialog for an SSH authentication request.
    /// </summary>
    internal sealed partial class SshAuthenticationDialog : System.Windows.Window {
        private Rebex.Net.SshAuthenticationRequestEventArgs request;
        /// <summary>
        /// Holds one TextBox per prompt item in order, even for secret items, so its indices line
        /// up with request.Items.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.Controls.TextBox> responseBoxes;
        /// <summary>
        /// Holds a PasswordBox only for secret items, keyed by item index. OkButton_Click checks
        /// this dictionary before responseBoxes.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, System.Windows.Controls.PasswordBox> secretBoxes;
        public SshAuthenticationDialog() {
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(OnLoaded);
        }
        public Rebex.Net.SshAuthenticationRequestEventArgs Request() {
            return this.request;
        }
        /// <summary>
        /// Passing the same instance again returns early and does not add the rows a second time.
        /// </summary>
        public void Request(Rebex.Net.SshAuthenticationRequestEventArgs value) {
            if ((object)this.request == (object)value) {
                return;
            }
            this.request = value;
            this.BuildPrompts();
        }
        /// <summary>
        /// Item i is placed in row i + 1, so row 0 is never used by the generated prompts.
        /// </summary>
        private void BuildPrompts() {
            this.Title = string.Format(k.da(-2067164544), this.request.Name);
            this.InstructionsText.Text = this.request.Instructions;
            this.responseBoxes = new System.Collections.Generic.List<System.Windows.Controls.TextBox>();
            this.secretBoxes = new System.Collections.Generic.Dictionary<int, System.Windows.Controls.PasswordBox>();
            for (int i = 0; (i < this.request.Items.Count); i++) {
                this.ResponseGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() {
                    Height = System.Windows.GridLength.Auto});
                System.Windows.Controls.TextBlock label = new System.Windows.Controls.TextBlock() {
                    VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new System.Windows.Thickness(0, 0, 10, 10), Text = this.request.Items[i].Prompt};
                System.Windows.Controls.Grid.SetRow(label, (i + 1));
                System.Windows.Controls.Grid.SetColumn(label, 0);
                this.ResponseGrid.Children.Add(label);
                System.Windows.Controls.TextBox box = new System.Windows.Controls.TextBox() {
                    Margin = new System.Windows.Thickness(0, 0, 10, 10), Padding = new System.Windows.Thickness(2)};
                System.Windows.Controls.Control input = box;
                // For a secret item the PasswordBox replaces the TextBox in the grid. The unused
                // TextBox is still added to responseBoxes so that the indices stay aligned.
                if (this.request.Items[i].IsSecret) {
                    System.Windows.Controls.PasswordBox secretBox = new System.Windows.Controls.PasswordBox() {
                        Margin = new System.Windows.Thickness(0, 0, 10, 10), Padding = new System.Windows.Thickness(2)};
                    this.secretBoxes[i] = secretBox;
                    input = secretBox;
                }
                System.Windows.Controls.Grid.SetRow(input, (i + 1));
                System.Windows.Controls.Grid.SetColumn(input, 1);
                this.ResponseGrid.Children.Add(input);
                this.responseBoxes.Add(box);
            }
            // Moves the buttons below the last prompt. With two items, the prompts sit in rows 1
            // and 2 and the button panel in row 3.
            System.Windows.Controls.Grid.SetRow(this.ButtonPanel, this.request.Items.Count + 1);
        }
        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.request.Cancel = true;
            this.DialogResult = false;
        }
        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            for (int i = 0; (i < this.responseBoxes.Count); i++) {
                // For example, if item 1 is secret, its Response becomes secretBoxes[1].Password,
                // and every other item takes its TextBox text.
                this.request.Items[i].Response = this.secretBoxes.ContainsKey(i) ? this.secretBoxes[i].Password : this.responseBoxes[i].Text;
            }
            this.DialogResult = true;
        }
        /// <summary>
        /// Closing through the command is treated the same as Cancel, so the request is also marked
        /// cancelled.
        /// </summary>
        private void CloseCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            this.request.Cancel = true;
            this.DialogResult = false;
        }
        
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            // Asks WPF to move keyboard focus to the next focusable element inside the window, so
            // typing can start as soon as the dialog opens.
            this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
        }
    }
}

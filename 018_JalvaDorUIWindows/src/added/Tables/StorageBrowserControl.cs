// What the tables and queues windows (TablesWindow, QueueSystemUI) share: a tool bar of buttons over the current view,
// the title suffix they report, and the message boxes of their operations.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace Dialogs
{
    internal abstract class StorageBrowserControl : UserControl
    {
        [Import]
        protected IMessageBoxService messageBoxService = null;

        protected readonly ContentControl viewHost = new ContentControl();
        private string titleSuffix;

        public object UI => this;

        public string SettingsPrefix { get; set; }

        public string TitleSuffix => titleSuffix;

        public event EventHandler<string> TitleSuffixChanged;

        /// <summary>Lays out the tool bar (the buttons, then the other elements as they are) over the view host.</summary>
        protected void BuildLayout(Button[] buttons, params UIElement[] others)
        {
            var toolBar = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
            foreach (Button button in buttons)
            {
                button.Margin = new Thickness(0, 0, 6, 0);
                button.Padding = new Thickness(6, 1, 6, 1);
                toolBar.Children.Add(button);
            }
            foreach (UIElement other in others)
            {
                toolBar.Children.Add(other);
            }

            var root = new DockPanel();
            DockPanel.SetDock(toolBar, Dock.Top);
            root.Children.Add(toolBar);
            root.Children.Add(viewHost);
            Content = root;
        }

        protected bool Confirm(string question, string caption)
        {
            return messageBoxService.Show(question, caption, MessageBoxUIButton.YesNo, MessageBoxUIImage.Question) == MessageBoxUIResult.Yes;
        }

        /// <summary>The caption of the message that shows an operation's error.</summary>
        protected abstract string ErrorCaption { get; }

        /// <summary>Runs an operation of the storage; its error is shown in a message box.</summary>
        protected void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                messageBoxService.Show(e.Message, ErrorCaption, MessageBoxUIButton.OK, MessageBoxUIImage.Error);
            }
        }

        protected void SetTitleSuffix(string value)
        {
            if (titleSuffix == value)
            {
                return;
            }
            titleSuffix = value;
            TitleSuffixChanged?.Invoke(this, value);
        }
    }
}

// Missing from the first commit: written from its caller (QueueOperationsUIControl.ShowCreateMessageUI) in its
// plainest working form: asks for the content of a new message, its time to live and its delay (seconds; empty
// keeps the storage's default) and hands them back in CreateMessageUIParameters.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Queues.UI.Operations;
using JalvaDor.UI.Windows.Presentation.Validation;

namespace Dialogs
{
    internal sealed class MessageDialog : Window
    {
        private CreateMessageUIParameters parameters;
        private readonly TextBox contentBox = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 160, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBox ttlBox = new TextBox { Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBox delayBox = new TextBox { Margin = new Thickness(0, 4, 0, 12) };

        public MessageDialog()
        {
            Title = "Add Message";
            Width = 440;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 6, 0) };
            ok.Click += OnOkClick;
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75 };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = "Message:" });
            panel.Children.Add(contentBox);
            panel.Children.Add(new TextBlock { Text = "Time to live (seconds, empty: 7 days):" });
            panel.Children.Add(ttlBox);
            panel.Children.Add(new TextBlock { Text = "Visible after (seconds, empty: 10):" });
            panel.Children.Add(delayBox);
            panel.Children.Add(buttons);
            Content = panel;

            Loaded += (sender, e) => contentBox.Focus();
        }

        public void Setup(CreateMessageUIParameters value)
        {
            parameters = value;
            contentBox.Text = parameters.Content ?? string.Empty;
            ttlBox.Text = parameters.TTL?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
            delayBox.Text = parameters.Delay?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            int? ttl, delay;
            if (!TryReadSeconds(ttlBox, out ttl) || !TryReadSeconds(delayBox, out delay))
            {
                return;
            }

            parameters.Content = contentBox.Text;
            parameters.TTL = ttl;
            parameters.Delay = delay;
            DialogResult = true;
        }

        private static bool TryReadSeconds(TextBox box, out int? seconds)
        {
            seconds = null;
            string text = box.Text.Trim();
            if (text.Length == 0)
            {
                ManualValidation.ClearValidation(box);
                return true;
            }

            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value) || value < 0)
            {
                ManualValidation.MarkInvalid(box, "Enter a number of seconds.");
                return false;
            }

            ManualValidation.ClearValidation(box);
            seconds = value;
            return true;
        }
    }
}

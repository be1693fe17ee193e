// Missing from the first commit: written from its caller (QueueOperationsUIControl.ShowViewMessageUI) in its
// plainest working form: shows a queue message (ViewMessageUIParameters.Message), its content and its times.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Queues.Provider;
using JalvaDor.Contracts.Queues.UI.Operations;

namespace Dialogs
{
    internal sealed class ViewMessageDialog : Window
    {
        private readonly TextBox contentBox = new TextBox { IsReadOnly = true, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 200, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBlock detailsText = new TextBlock { Margin = new Thickness(0, 0, 0, 12) };

        public ViewMessageDialog()
        {
            Title = "View Message";
            Width = 480;
            SizeToContent = SizeToContent.Height;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var close = new Button { Content = "Close", IsCancel = true, IsDefault = true, MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right };

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = "Message:" });
            panel.Children.Add(contentBox);
            panel.Children.Add(detailsText);
            panel.Children.Add(close);
            Content = panel;
        }

        public void Setup(ViewMessageUIParameters parameters)
        {
            IQueueMessage message = parameters.Message;
            contentBox.Text = message.Content;
            detailsText.Text = string.Format(CultureInfo.CurrentCulture,
                "ID: {0}\nInserted: {1}\nExpires: {2}\nNext visible: {3}\nDequeue count: {4}",
                message.ID, FormatTime(message.InsertionTime), FormatTime(message.ExpirationTime), FormatTime(message.NextVisibleTime), message.DequeueCount);
        }

        private static string FormatTime(DateTimeOffset? time)
        {
            return time.HasValue ? time.Value.ToLocalTime().ToString(CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}

// Missing from the first commit: written from its caller (ToolWindowsService), which puts each side tool window in
// one: a header with the tool window's name above the tool window's UI (ContentHost).
using System.Windows;
using System.Windows.Controls;

namespace App.Shell
{
    internal sealed class ToolWindowHost : DockPanel
    {
        readonly TextBlock header = new TextBlock { Margin = new Thickness(4, 2, 4, 2), FontWeight = FontWeights.SemiBold };

        public ToolWindowHost()
        {
            SetDock(header, Dock.Top);
            Children.Add(header);
            Children.Add(ContentHost);
        }

        public ContentControl ContentHost { get; } = new ContentControl { Focusable = false };

        public void SetHeader(string text)
        {
            header.Text = text;
        }
    }
}

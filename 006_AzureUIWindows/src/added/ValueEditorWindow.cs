// Missing from the first commit: the window MetadataEditorWindow opens to edit one long metadata value, in its plainest
// working form (no XAML): a multi-line text box with OK and Cancel.
using System.Windows;
using System.Windows.Controls;

namespace App.Connections
{
    internal sealed class ValueEditorWindow : Window
    {
        private readonly TextBox textBox = new TextBox
        {
            AcceptsReturn = true,
            AcceptsTab = true,
            TextWrapping = TextWrapping.Wrap,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Margin = new Thickness(8)
        };

        public ValueEditorWindow()
        {
            Title = "Value";
            Width = 480;
            Height = 320;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 8, 0) };
            ok.Click += (s, e) => DialogResult = true;
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75 };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8, 0, 8, 8) };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            var root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(textBox);
            Content = root;
        }

        public string GetText() => textBox.Text;

        public void SetText(string value) => textBox.Text = value;
    }
}

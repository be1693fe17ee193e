// Missing from the first commit: written from its caller (SettingsMenuProvider, Edit/Settings). The settings dialog
// shows the settings views that exist (the recent connections' count) and saves them on OK.
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.ComponentModel.Composition;

namespace Dialogs
{
    internal sealed class SettingsDialog : Window
    {
        [Import]
        private IComponentCompositionService compositionService = null;

        private readonly ContentControl viewHost = new ContentControl { Margin = new Thickness(0, 0, 0, 12) };

        private RecentConnectionsSettingsView recentConnectionsView;

        public SettingsDialog()
        {
            Title = "Settings";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 6, 0) };
            ok.Click += OnOkClick;
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75 };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(12), MinWidth = 360 };
            panel.Children.Add(viewHost);
            panel.Children.Add(buttons);
            Content = panel;

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (recentConnectionsView != null)
                return;
            recentConnectionsView = new RecentConnectionsSettingsView();
            compositionService.SatisfyImportsOnce(recentConnectionsView);
            viewHost.Content = new GroupBox { Header = "Recent connections", Content = recentConnectionsView, Padding = new Thickness(6) };
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            recentConnectionsView?.SaveMaxCount();
            DialogResult = true;
        }
    }
}

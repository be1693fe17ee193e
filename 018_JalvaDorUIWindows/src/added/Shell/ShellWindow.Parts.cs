// The members of the main window that ToolWindowsService calls, joined to the parts of ShellWindow.xaml, and the
// updater's start after the first render (ShellWindow.cs keeps the updater in an UpdaterHolder and runs holder.Run).
using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Shell
{
    internal sealed partial class ShellWindow
    {
        public TabControl DocumentTabs => mainTabs;

        public TabControl LeftTabs => leftTabs;

        public TabControl RightTabs => rightTabs;

        public GridSplitter LeftSplitter => leftSplitter;

        public GridSplitter RightSplitter => rightSplitter;

        public void AddToolWindowCloseRequested(EventHandler<ObjectEventArgs> handler) => AddCloseTabHandler(handler);

        private sealed partial class UpdaterHolder
        {
            /// <summary>Shows the updater in its corner of the window once the window is drawn.</summary>
            public void Run()
            {
                Updater.Visibility = Visibility.Visible;
            }
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// Arguments of the MouseSelectionBegin attached event: the mouse event that starts a selection by mouse.
    /// Setting Handled keeps the selection from beginning.
    /// </summary>
    public class MouseSelectionBeginEventArgs : MouseEventArgs
    {
        public MouseSelectionBeginEventArgs(MouseEventArgs mouseEventArgs, RoutedEvent routedEvent)
            : base(mouseEventArgs.MouseDevice, mouseEventArgs.Timestamp, mouseEventArgs.StylusDevice)
        {
            RoutedEvent = routedEvent;
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((MouseSelectionBeginEventHandler)genericHandler)((DependencyObject)genericTarget, this);
        }
    }

    /// <summary>
    /// Arguments of a change of a tab item's position among the tabs.
    /// </summary>
    public class TabItemPositionChangedEventArgs : EventArgs
    {
        public TabItemPositionChangedEventArgs(TabItem item, int oldIndex, int newIndex)
        {
            Item = item;
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public TabItem Item { get; }

        public int OldIndex { get; }

        public int NewIndex { get; }
    }
}

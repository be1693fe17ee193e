using System;
using System.Windows;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// Arguments of the BreadcrumbsControl.Cancelled event: editing or a popup of the control ends without a path.
    /// The handler may change where the focus goes (NextFocus) and mark the event handled.
    /// </summary>
    public class BreadcrumbsCancellationEventArgs : RoutedEventArgs
    {
        public BreadcrumbsCancellationEventArgs(RoutedEvent routedEvent, BreadcrumbsControlState state, object nextFocus)
            : base(routedEvent)
        {
            State = state;
            NextFocus = nextFocus;
        }

        /// <summary>Gets the state the control was in.</summary>
        public BreadcrumbsControlState State { get; }

        /// <summary>Gets or sets the element that receives the focus next (null: the control decides).</summary>
        public object NextFocus { get; set; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((BreadcrumbsCancellationEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// Arguments of the BreadcrumbsControl.PathRequested event: the user asks for a path from a part of the control.
    /// </summary>
    public class BreadcrubmsPathRequestedEventArgs : RoutedEventArgs
    {
        public BreadcrubmsPathRequestedEventArgs(RoutedEvent routedEvent, BreadcrumbsPathControlType requestSource, string path)
            : base(routedEvent)
        {
            RequestSource = requestSource;
            Path = path;
        }

        /// <summary>Gets the part of the control the request comes from.</summary>
        public BreadcrumbsPathControlType RequestSource { get; }

        /// <summary>Gets the requested path (typed, picked from the recent paths or built from a breadcrumb item).</summary>
        public string Path { get; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((BreadcrubmsPathRequestedEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// Arguments of the drag events of a BreadcrumbsControl: the original drag event and the part of the control under the mouse.
    /// </summary>
    public class BreadcrubmsDragEventArgs : RoutedEventArgs
    {
        public BreadcrubmsDragEventArgs(RoutedEvent routedEvent, DragEventArgs originalEventArgs, BreadcrumbsPathControlType dropTargetType, string path)
            : base(routedEvent)
        {
            OriginalEventArgs = originalEventArgs;
            DropTargetType = dropTargetType;
            Path = path;
        }

        public DragEventArgs OriginalEventArgs { get; }

        /// <summary>Gets the part of the control under the mouse.</summary>
        public BreadcrumbsPathControlType DropTargetType { get; }

        /// <summary>Gets the path of the breadcrumb item under the mouse (or the control's path).</summary>
        public string Path { get; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((BreadcrubmsDragEventHandler)genericHandler)(genericTarget, this);
        }
    }
}

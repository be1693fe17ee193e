using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// Selects the items of a VirtualizingWrapPanel's owner (a ListBox or ListView) by dragging a rectangle.
    /// MouseSelectionBegin is raised on the owner when the left button goes down in the panel; a handler that
    /// marks it handled keeps the selection from beginning.
    /// </summary>
    public static class VirtualizingWrapPanelMouseSelector
    {
        public static readonly RoutedEvent MouseSelectionBeginEvent = EventManager.RegisterRoutedEvent(
            "MouseSelectionBegin", RoutingStrategy.Bubble, typeof(MouseSelectionBeginEventHandler), typeof(VirtualizingWrapPanelMouseSelector));

        private static readonly DependencyProperty IsMouseSelectionInProgressProperty = DependencyProperty.RegisterAttached(
            "IsMouseSelectionInProgress", typeof(bool), typeof(VirtualizingWrapPanelMouseSelector), new FrameworkPropertyMetadata(false));

        private static readonly DependencyProperty SelectorProperty = DependencyProperty.RegisterAttached(
            "Selector", typeof(MouseRectangleSelector), typeof(VirtualizingWrapPanelMouseSelector), new FrameworkPropertyMetadata(null));

        public static void AddMouseSelectionBeginHandler(DependencyObject element, MouseSelectionBeginEventHandler handler)
        {
            ((UIElement)element).AddHandler(MouseSelectionBeginEvent, handler);
        }

        public static void RemoveMouseSelectionBeginHandler(DependencyObject element, MouseSelectionBeginEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(MouseSelectionBeginEvent, handler);
        }

        /// <summary>
        /// Gets whether a rectangle is being dragged over the element (the panel's owner).
        /// </summary>
        public static bool GetIsMouseSelectionInProgress(DependencyObject element)
        {
            return element != null && (bool)element.GetValue(IsMouseSelectionInProgressProperty);
        }

        internal static void Attach(ItemsControl owner, VirtualizingWrapPanel panel)
        {
            Detach(owner);
            owner.SetValue(SelectorProperty, new MouseRectangleSelector(owner, panel, MouseSelectionBeginEvent, IsMouseSelectionInProgressProperty));
        }

        internal static void Detach(ItemsControl owner)
        {
            ((MouseRectangleSelector)owner.GetValue(SelectorProperty))?.Detach();
            owner.ClearValue(SelectorProperty);
        }
    }

    /// <summary>
    /// Selects the rows of a DataGrid (rows of one height) by dragging over them with the mouse.
    /// MouseSelectionBegin is raised on the grid when the left button goes down over it; a handler that
    /// marks it handled keeps the selection from beginning.
    /// </summary>
    public static class DataGridUniformRowMouseSelector
    {
        public static readonly RoutedEvent MouseSelectionBeginEvent = EventManager.RegisterRoutedEvent(
            "MouseSelectionBegin", RoutingStrategy.Bubble, typeof(MouseSelectionBeginEventHandler), typeof(DataGridUniformRowMouseSelector));

        private static readonly DependencyProperty IsMouseSelectionInProgressProperty = DependencyProperty.RegisterAttached(
            "IsMouseSelectionInProgress", typeof(bool), typeof(DataGridUniformRowMouseSelector), new FrameworkPropertyMetadata(false));

        public static void AddMouseSelectionBeginHandler(DependencyObject element, MouseSelectionBeginEventHandler handler)
        {
            ((UIElement)element).AddHandler(MouseSelectionBeginEvent, handler);
        }

        public static void RemoveMouseSelectionBeginHandler(DependencyObject element, MouseSelectionBeginEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(MouseSelectionBeginEvent, handler);
        }

        public static bool GetIsMouseSelectionInProgress(DependencyObject element)
        {
            return element != null && (bool)element.GetValue(IsMouseSelectionInProgressProperty);
        }

        internal static void Attach(System.Windows.Controls.DataGrid dataGrid)
        {
            new MouseRectangleSelector(dataGrid, dataGrid, MouseSelectionBeginEvent, IsMouseSelectionInProgressProperty);
        }
    }

    /// <summary>
    /// The rectangle selection by mouse over the item containers of an items control.
    /// </summary>
    internal sealed class MouseRectangleSelector
    {
        private readonly ItemsControl owner;
        private readonly FrameworkElement host;
        private readonly RoutedEvent beginEvent;
        private readonly DependencyProperty inProgressProperty;
        private Point start;
        private bool pending;
        private bool active;
        private MouseSelectionAdorner adorner;

        public MouseRectangleSelector(ItemsControl owner, FrameworkElement host, RoutedEvent beginEvent, DependencyProperty inProgressProperty)
        {
            this.owner = owner;
            this.host = host;
            this.beginEvent = beginEvent;
            this.inProgressProperty = inProgressProperty;
            owner.PreviewMouseLeftButtonDown += OnMouseDown;
            owner.PreviewMouseMove += OnMouseMove;
            owner.PreviewMouseLeftButtonUp += OnMouseUp;
            owner.LostMouseCapture += OnLostMouseCapture;
        }

        public void Detach()
        {
            End();
            owner.PreviewMouseLeftButtonDown -= OnMouseDown;
            owner.PreviewMouseMove -= OnMouseMove;
            owner.PreviewMouseLeftButtonUp -= OnMouseUp;
            owner.LostMouseCapture -= OnLostMouseCapture;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            pending = false;
            Point point = e.GetPosition(host);
            if (point.X < 0 || point.Y < 0 || point.X > host.ActualWidth || point.Y > host.ActualHeight)
            {
                return;
            }
            if (e.OriginalSource is DependencyObject source && (source is ScrollBar || VisualTreeUtilities.GetVisualParent<ScrollBar>(source, true) != null))
            {
                return;
            }
            var args = new MouseSelectionBeginEventArgs(e, beginEvent);
            owner.RaiseEvent(args);
            if (args.Handled)
            {
                return;
            }
            pending = true;
            start = point;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!pending || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point point = e.GetPosition(host);
            if (!active)
            {
                if (Math.Abs(point.X - start.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(point.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
                Begin();
            }
            var rect = new Rect(start, point);
            if (adorner != null)
            {
                adorner.SelectionRect = rect;
            }
            SelectItems(rect, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
            e.Handled = true;
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            pending = false;
            if (active)
            {
                e.Handled = true;
                End();
            }
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            if (active && !host.IsMouseCaptured)
            {
                pending = false;
                End();
            }
        }

        private void Begin()
        {
            active = true;
            owner.SetValue(inProgressProperty, true);
            host.CaptureMouse();
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(host);
            if (layer != null)
            {
                adorner = new MouseSelectionAdorner(host);
                layer.Add(adorner);
            }
        }

        private void End()
        {
            if (!active)
            {
                return;
            }
            active = false;
            if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(host)?.Remove(adorner);
                adorner = null;
            }
            if (host.IsMouseCaptured)
            {
                host.ReleaseMouseCapture();
            }
            owner.SetValue(inProgressProperty, false);
        }

        private void SelectItems(Rect rect, bool keepSelection)
        {
            ItemContainerGenerator generator = owner.ItemContainerGenerator;
            for (int i = 0; i < owner.Items.Count; i++)
            {
                var container = generator.ContainerFromIndex(i) as FrameworkElement;
                if (container == null || !container.IsVisible || !host.IsAncestorOf(container))
                {
                    continue;
                }
                Rect bounds = container.TransformToAncestor(host).TransformBounds(new Rect(container.RenderSize));
                bool intersects = bounds.IntersectsWith(rect);
                if (intersects)
                {
                    Selector.SetIsSelected(container, true);
                }
                else if (!keepSelection)
                {
                    Selector.SetIsSelected(container, false);
                }
            }
        }
    }

    /// <summary>
    /// Draws the selection rectangle with the brushes of SelectionBox.
    /// </summary>
    internal sealed class MouseSelectionAdorner : SelectionBox
    {
        private Rect selectionRect;

        public MouseSelectionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public Rect SelectionRect
        {
            get { return selectionRect; }
            set
            {
                selectionRect = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(GetSelectionBorderBrush(this), GetSelectionBorderThickness(this));
            drawingContext.DrawRectangle(GetSelectionBrush(this), pen, selectionRect);
        }
    }
}

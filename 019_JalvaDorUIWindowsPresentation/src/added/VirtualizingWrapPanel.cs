using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// A wrap panel that realizes only the items in view. All items take the size of the first one
    /// (or ItemWidth/ItemHeight when set). As the items host of a ListBox or ListView it scrolls by itself
    /// and lets the VirtualizingWrapPanelMouseSelector select items by dragging a rectangle.
    /// </summary>
    public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        public static readonly DependencyProperty OrientationProperty = WrapPanel.OrientationProperty.AddOwner(
            typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ItemWidthProperty = WrapPanel.ItemWidthProperty.AddOwner(
            typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ItemHeightProperty = WrapPanel.ItemHeightProperty.AddOwner(
            typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Raised on the items owner before a realized item leaves the view; setting Cancel keeps its container.
        /// </summary>
        public static readonly RoutedEvent CleanUpVirtualizedItemEvent =
            VirtualizingStackPanel.CleanUpVirtualizedItemEvent.AddOwner(typeof(VirtualizingWrapPanel));

        private const double LineSize = 16;
        private const double WheelSize = 3 * LineSize;

        private Size extent;
        private Size viewport;
        private Point offset;
        private Size itemSize;

        public VirtualizingWrapPanel()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        public static void AddCleanUpVirtualizedItemHandler(DependencyObject element, CleanUpVirtualizedItemEventHandler handler)
        {
            ((UIElement)element).AddHandler(CleanUpVirtualizedItemEvent, handler);
        }

        public static void RemoveCleanUpVirtualizedItemHandler(DependencyObject element, CleanUpVirtualizedItemEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(CleanUpVirtualizedItemEvent, handler);
        }

        private bool IsHorizontal
        {
            get { return Orientation == Orientation.Horizontal; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var owner = ItemsControl.GetItemsOwner(this);
            if (IsItemsHost && owner != null)
            {
                VirtualizingWrapPanelMouseSelector.Attach(owner, this);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            var owner = ItemsControl.GetItemsOwner(this);
            if (owner != null)
            {
                VirtualizingWrapPanelMouseSelector.Detach(owner);
            }
        }

        #region Layout

        private int GetItemCount()
        {
            var owner = ItemsControl.GetItemsOwner(this);
            return owner == null ? InternalChildren.Count : owner.Items.Count;
        }

        private int GetItemsPerLine(Size availableSize)
        {
            double lineLength = IsHorizontal ? availableSize.Width : availableSize.Height;
            double length = IsHorizontal ? itemSize.Width : itemSize.Height;
            if (double.IsInfinity(lineLength) || length <= 0)
            {
                return Math.Max(1, GetItemCount());
            }
            return Math.Max(1, (int)Math.Floor(lineLength / length));
        }

        private Size MeasureItemSize(IItemContainerGenerator generator)
        {
            double width = ItemWidth;
            double height = ItemHeight;
            if (!double.IsNaN(width) && !double.IsNaN(height))
            {
                return new Size(width, height);
            }
            // a realized container (else the first item's) gives the size of all
            UIElement sample = InternalChildren.Count > 0 ? InternalChildren[0] : GenerateFirstContainer(generator);
            if (sample == null)
            {
                return new Size(double.IsNaN(width) ? 0 : width, double.IsNaN(height) ? 0 : height);
            }
            sample.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size(
                double.IsNaN(width) ? sample.DesiredSize.Width : width,
                double.IsNaN(height) ? sample.DesiredSize.Height : height);
        }

        private UIElement GenerateFirstContainer(IItemContainerGenerator generator)
        {
            if (GetItemCount() == 0)
            {
                return null;
            }
            using (generator.StartAt(generator.GeneratorPositionFromIndex(0), GeneratorDirection.Forward, true))
            {
                bool isNew;
                var child = (UIElement)generator.GenerateNext(out isNew);
                if (child != null && isNew)
                {
                    AddInternalChild(child);
                    generator.PrepareItemContainer(child);
                }
                return child;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            if (generator == null)
            {
                return new Size();
            }

            itemSize = MeasureItemSize(generator);
            int itemCount = GetItemCount();
            int perLine = GetItemsPerLine(availableSize);
            int lineCount = (itemCount + perLine - 1) / perLine;

            Size newExtent = IsHorizontal
                ? new Size(perLine * itemSize.Width, lineCount * itemSize.Height)
                : new Size(lineCount * itemSize.Width, perLine * itemSize.Height);
            UpdateScrollInfo(availableSize, newExtent);

            int firstIndex, lastIndex;
            GetVisibleRange(perLine, itemCount, out firstIndex, out lastIndex);

            if (itemCount > 0 && lastIndex >= firstIndex)
            {
                GeneratorPosition start = generator.GeneratorPositionFromIndex(firstIndex);
                int childIndex = start.Offset == 0 ? start.Index : start.Index + 1;
                using (generator.StartAt(start, GeneratorDirection.Forward, true))
                {
                    for (int itemIndex = firstIndex; itemIndex <= lastIndex; itemIndex++, childIndex++)
                    {
                        bool isNew;
                        var child = (UIElement)generator.GenerateNext(out isNew);
                        if (child == null)
                        {
                            break;
                        }
                        if (isNew)
                        {
                            if (childIndex >= InternalChildren.Count)
                            {
                                AddInternalChild(child);
                            }
                            else
                            {
                                InsertInternalChild(childIndex, child);
                            }
                            generator.PrepareItemContainer(child);
                        }
                        child.Measure(itemSize);
                    }
                }
            }

            CleanUpItems(firstIndex, lastIndex);

            double width = double.IsInfinity(availableSize.Width) ? newExtent.Width : availableSize.Width;
            double height = double.IsInfinity(availableSize.Height) ? newExtent.Height : availableSize.Height;
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            int perLine = GetItemsPerLine(finalSize);
            UpdateScrollInfo(finalSize, extent);

            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement child = InternalChildren[i];
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                if (itemIndex < 0)
                {
                    continue;
                }
                int line = itemIndex / perLine;
                int column = itemIndex % perLine;
                Rect rect = IsHorizontal
                    ? new Rect(column * itemSize.Width, line * itemSize.Height, itemSize.Width, itemSize.Height)
                    : new Rect(line * itemSize.Width, column * itemSize.Height, itemSize.Width, itemSize.Height);
                rect.Offset(-offset.X, -offset.Y);
                child.Arrange(rect);
            }
            return finalSize;
        }

        private void GetVisibleRange(int perLine, int itemCount, out int firstIndex, out int lastIndex)
        {
            double lineSize = IsHorizontal ? itemSize.Height : itemSize.Width;
            double start = IsHorizontal ? offset.Y : offset.X;
            double length = IsHorizontal ? viewport.Height : viewport.Width;
            if (lineSize <= 0 || double.IsInfinity(length))
            {
                firstIndex = 0;
                lastIndex = itemCount - 1;
                return;
            }
            int firstLine = (int)Math.Floor(start / lineSize);
            int lastLine = (int)Math.Ceiling((start + length) / lineSize);
            firstIndex = Math.Max(0, firstLine * perLine);
            lastIndex = Math.Min(itemCount - 1, (lastLine + 1) * perLine - 1);
        }

        private void CleanUpItems(int firstIndex, int lastIndex)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            var owner = ItemsControl.GetItemsOwner(this);
            for (int i = InternalChildren.Count - 1; i >= 0; i--)
            {
                var position = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(position);
                if (itemIndex >= firstIndex && itemIndex <= lastIndex)
                {
                    continue;
                }
                UIElement child = InternalChildren[i];
                if (owner != null && itemIndex >= 0 && itemIndex < owner.Items.Count)
                {
                    var args = new CleanUpVirtualizedItemEventArgs(owner.Items[itemIndex], child);
                    args.RoutedEvent = CleanUpVirtualizedItemEvent;
                    owner.RaiseEvent(args);
                    if (args.Cancel)
                    {
                        continue;
                    }
                }
                generator.Remove(position, 1);
                RemoveInternalChildRange(i, 1);
            }
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
            base.OnItemsChanged(sender, args);
        }

        protected override void BringIndexIntoView(int index)
        {
            int perLine = GetItemsPerLine(viewport);
            int line = index / perLine;
            if (IsHorizontal)
            {
                double top = line * itemSize.Height;
                if (top < offset.Y)
                {
                    SetVerticalOffset(top);
                }
                else if (top + itemSize.Height > offset.Y + viewport.Height)
                {
                    SetVerticalOffset(top + itemSize.Height - viewport.Height);
                }
            }
            else
            {
                double left = line * itemSize.Width;
                if (left < offset.X)
                {
                    SetHorizontalOffset(left);
                }
                else if (left + itemSize.Width > offset.X + viewport.Width)
                {
                    SetHorizontalOffset(left + itemSize.Width - viewport.Width);
                }
            }
        }

        #endregion

        #region IScrollInfo

        private void UpdateScrollInfo(Size availableSize, Size newExtent)
        {
            bool changed = false;
            if (extent != newExtent)
            {
                extent = newExtent;
                changed = true;
            }
            if (viewport != availableSize)
            {
                viewport = availableSize;
                changed = true;
            }
            double x = Math.Max(0, Math.Min(offset.X, extent.Width - viewport.Width));
            double y = Math.Max(0, Math.Min(offset.Y, extent.Height - viewport.Height));
            if (x != offset.X || y != offset.Y)
            {
                offset = new Point(x, y);
                changed = true;
            }
            if (changed && ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        public bool CanVerticallyScroll { get; set; }

        public bool CanHorizontallyScroll { get; set; }

        public double ExtentWidth
        {
            get { return extent.Width; }
        }

        public double ExtentHeight
        {
            get { return extent.Height; }
        }

        public double ViewportWidth
        {
            get { return viewport.Width; }
        }

        public double ViewportHeight
        {
            get { return viewport.Height; }
        }

        public double HorizontalOffset
        {
            get { return offset.X; }
        }

        public double VerticalOffset
        {
            get { return offset.Y; }
        }

        public ScrollViewer ScrollOwner { get; set; }

        public void LineUp() { SetVerticalOffset(VerticalOffset - LineSize); }

        public void LineDown() { SetVerticalOffset(VerticalOffset + LineSize); }

        public void LineLeft() { SetHorizontalOffset(HorizontalOffset - LineSize); }

        public void LineRight() { SetHorizontalOffset(HorizontalOffset + LineSize); }

        public void PageUp() { SetVerticalOffset(VerticalOffset - ViewportHeight); }

        public void PageDown() { SetVerticalOffset(VerticalOffset + ViewportHeight); }

        public void PageLeft() { SetHorizontalOffset(HorizontalOffset - ViewportWidth); }

        public void PageRight() { SetHorizontalOffset(HorizontalOffset + ViewportWidth); }

        public void MouseWheelUp() { SetVerticalOffset(VerticalOffset - WheelSize); }

        public void MouseWheelDown() { SetVerticalOffset(VerticalOffset + WheelSize); }

        public void MouseWheelLeft() { SetHorizontalOffset(HorizontalOffset - WheelSize); }

        public void MouseWheelRight() { SetHorizontalOffset(HorizontalOffset + WheelSize); }

        public void SetHorizontalOffset(double value)
        {
            value = Math.Max(0, Math.Min(value, ExtentWidth - ViewportWidth));
            if (value != offset.X)
            {
                offset.X = value;
                ScrollOwner?.InvalidateScrollInfo();
                InvalidateMeasure();
            }
        }

        public void SetVerticalOffset(double value)
        {
            value = Math.Max(0, Math.Min(value, ExtentHeight - ViewportHeight));
            if (value != offset.Y)
            {
                offset.Y = value;
                ScrollOwner?.InvalidateScrollInfo();
                InvalidateMeasure();
            }
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            var element = visual as UIElement;
            if (element == null)
            {
                return rectangle;
            }
            int childIndex = InternalChildren.IndexOf(element);
            if (childIndex >= 0)
            {
                int itemIndex = ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(childIndex, 0));
                if (itemIndex >= 0)
                {
                    BringIndexIntoView(itemIndex);
                }
            }
            return rectangle;
        }

        #endregion
    }
}

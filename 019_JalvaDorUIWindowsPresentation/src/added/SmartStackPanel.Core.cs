using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// The layout of SmartStackPanel (horizontal unless set otherwise): each child has a maximum informativeness (0 = never shown) and a current one.
    /// When the children do not fit, the current informativeness of the last informative children drops to 0,
    /// which hides them, until the rest fits.
    /// </summary>
    public partial class SmartStackPanel
    {
        static SmartStackPanel()
        {
            OrientationProperty.OverrideMetadata(typeof(SmartStackPanel),
                new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        public static readonly DependencyProperty MaximumInformativenessProperty = DependencyProperty.RegisterAttached(
            "MaximumInformativeness", typeof(int), typeof(SmartStackPanel),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static readonly DependencyProperty CurrentInformativenessProperty = DependencyProperty.RegisterAttached(
            "CurrentInformativeness", typeof(int), typeof(SmartStackPanel),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static int GetMaximumInformativeness(UIElement element)
        {
            return (int)element.GetValue(MaximumInformativenessProperty);
        }

        public static void SetMaximumInformativeness(UIElement element, int value)
        {
            element.SetValue(MaximumInformativenessProperty, value);
        }

        public static int GetCurrentInformativeness(UIElement element)
        {
            return (int)element.GetValue(CurrentInformativenessProperty);
        }

        public static void SetCurrentInformativeness(UIElement element, int value)
        {
            element.SetValue(CurrentInformativenessProperty, value);
        }

        private bool IsHorizontal
        {
            get { return Orientation == Orientation.Horizontal; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size childConstraint = IsHorizontal
                ? new Size(double.PositiveInfinity, availableSize.Height)
                : new Size(availableSize.Width, double.PositiveInfinity);

            foreach (UIElement child in Children)
            {
                SetCurrentInformativeness(child, GetMaximumInformativeness(child));
                child.Measure(childConstraint);
            }

            double available = IsHorizontal ? availableSize.Width : availableSize.Height;
            var shown = EnumerateVisibleSimpleChildren().ToList();
            double extent = shown.Sum(c => IsHorizontal ? c.DesiredSize.Width : c.DesiredSize.Height);

            for (int i = shown.Count - 1; i > 0 && extent > available; i--)
            {
                extent -= IsHorizontal ? shown[i].DesiredSize.Width : shown[i].DesiredSize.Height;
                SetCurrentInformativeness(shown[i], 0);
            }

            Size desired = new Size();
            foreach (UIElement child in EnumerateVisibleSimpleChildren())
            {
                if (IsHorizontal)
                {
                    desired.Width += child.DesiredSize.Width;
                    desired.Height = Math.Max(desired.Height, child.DesiredSize.Height);
                }
                else
                {
                    desired.Height += child.DesiredSize.Height;
                    desired.Width = Math.Max(desired.Width, child.DesiredSize.Width);
                }
            }
            return desired;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                child.Arrange(new Rect());
            }

            double offset = 0;
            foreach (UIElement child in GetInformativeChildren())
            {
                if (IsHorizontal)
                {
                    child.Arrange(new Rect(offset, 0, child.DesiredSize.Width, finalSize.Height));
                    offset += child.DesiredSize.Width;
                }
                else
                {
                    child.Arrange(new Rect(0, offset, finalSize.Width, child.DesiredSize.Height));
                    offset += child.DesiredSize.Height;
                }
            }
            return finalSize;
        }
    }
}

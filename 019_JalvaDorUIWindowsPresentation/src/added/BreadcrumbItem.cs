using System.Windows;
using System.Windows.Controls;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// A button standing for one part of the path in a BreadcrumbsControl.
    /// </summary>
    public class BreadcrumbItem : Button
    {
        public static readonly DependencyProperty ShrinkMinWidthProperty = DependencyProperty.Register(
            "ShrinkMinWidth", typeof(double), typeof(BreadcrumbItem),
            new FrameworkPropertyMetadata(24.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        static BreadcrumbItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadcrumbItem), new FrameworkPropertyMetadata(typeof(BreadcrumbItem)));
        }

        /// <summary>
        /// Gets or sets the width the item keeps when the breadcrumbs shrink it to make room.
        /// </summary>
        public double ShrinkMinWidth
        {
            get { return (double)GetValue(ShrinkMinWidthProperty); }
            set { SetValue(ShrinkMinWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the index of the path part the item shows.
        /// </summary>
        public int PathIndex { get; set; }
    }

    /// <summary>
    /// A breadcrumb item shown in the drop down list of the collapsed path parts.
    /// </summary>
    public class BreadcrumbPopupItem : BreadcrumbItem
    {
        public static readonly DependencyProperty IsInExpandPopupProperty = DependencyProperty.Register(
            "IsInExpandPopup", typeof(bool), typeof(BreadcrumbPopupItem), new FrameworkPropertyMetadata(false));

        static BreadcrumbPopupItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadcrumbPopupItem), new FrameworkPropertyMetadata(typeof(BreadcrumbPopupItem)));
        }

        public bool IsInExpandPopup
        {
            get { return (bool)GetValue(IsInExpandPopupProperty); }
            set { SetValue(IsInExpandPopupProperty, value); }
        }
    }
}

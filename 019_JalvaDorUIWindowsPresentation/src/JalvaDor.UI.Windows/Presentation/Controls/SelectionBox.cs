using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    public class SelectionBox : Adorner
    {
        public SelectionBox(UIElement adornedElement)
            : base(adornedElement)
        {
            DefaultStyleKey = typeof(SelectionBox);
        }

        #region Public Dependency Properties
        /// <summary>
        ///     SelectionBrush attached property.
        ///     Type: System.Windows.Media.Brush
        /// </summary>
        public static readonly DependencyProperty SelectionBrushProperty =
            DependencyProperty.RegisterAttached(
                "SelectionBrush",
                typeof(Brush),
                typeof(SelectionBox),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(120, 51, 153, 255)),
                    FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits |
                    FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        /// <summary>
        ///     SelectionBorderBrush attached property.
        ///     Type: System.Windows.Media.Brush
        /// </summary>
        public static readonly DependencyProperty SelectionBorderBrushProperty =
            DependencyProperty.RegisterAttached(
                "SelectionBorderBrush",
                typeof(Brush),
                typeof(SelectionBox),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(51, 153, 255)),
                    FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits |
                    FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        /// <summary>
        ///     SelectionBorderThickness attached property.
        ///     Type: System.Double (absolute value, no relative mode)
        /// </summary>
        public static readonly DependencyProperty SelectionBorderThicknessProperty =
            DependencyProperty.RegisterAttached(
                "SelectionBorderThickness",
                typeof(Double),
                typeof(SelectionBox),
                new FrameworkPropertyMetadata(1.0d,
                    FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits |
                    FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender,
                    null,
                    new CoerceValueCallback(OnCoerceSelectionBorderThickness)));

        private static object OnCoerceSelectionBorderThickness(DependencyObject d, object e)
        {
            if ((Double)e < 0.0)
            {
                return 0.0;
            }
            return e;
        }
        #endregion Public Dependency Propeties

        #region Attached Methods

        /// <summary>
        /// Get SelectionBrush attached property, which is used to set brush responsible to render highlighted text.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <param name="value">Brush instance</param>
        public static void SetSelectionBrush(DependencyObject element, Brush value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(SelectionBrushProperty, value);
        }

        /// <summary>
        /// Get SelectionBrush attached property, which is used to set brush responsible to render highlighted text.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <returns>Brush instance</returns>
        public static Brush GetSelectionBrush(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Brush)element.GetValue(SelectionBrushProperty);
        }

        /// <summary>
        /// Get SelectionBorderBrush attached property, which is used to set brush responsible to its outline.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <param name="value">Brush instance</param>
        public static void SetSelectionBorderBrush(DependencyObject element, Brush value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(SelectionBorderBrushProperty, value);
        }

        /// <summary>
        /// Get SelectionBorderBrush attached property, which is used to set brush responsible to its outline.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <returns>Brush instance</returns>
        public static Brush GetSelectionBorderBrush(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Brush)element.GetValue(SelectionBorderBrushProperty);
        }

        /// <summary>
        /// Set absolute thickness of selection box outline.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <param name="value">Value representing thickness.</param>
        /// <remarks>Only absolute value is supported.</remarks>
        public static void SetSelectionBorderThickness(DependencyObject element, Double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(SelectionBorderThicknessProperty, value);
        }

        /// <summary>
        /// Set absolute thickness of selection box outline.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <returns>Value representing thickness.</returns>
        /// <remarks>Only absolute value is supported.</remarks>
        public static double GetSelectionBorderThickness(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Double)element.GetValue(SelectionBorderThicknessProperty);
        }

        #endregion Attached Methods
    }
}

using System.Windows;

namespace JalvaDor.UI.Windows.Presentation.Workflow
{
    /// <summary>
    /// Aids in controlling the display state of a busy indicator.
    /// </summary>
    public class BusyIndicatorController
    {
        /// <summary>
        /// When set to <c>true</c>, a busy indicator can show over the element.
        /// </summary>
        public static  DependencyProperty IsBusyProperty =
            DependencyProperty.RegisterAttached("IsBusy",
                typeof (bool), typeof (BusyIndicatorController),
                new PropertyMetadata(false));

        public static bool GetIsBusy(DependencyObject element)
        {
            return (bool)element.GetValue(IsBusyProperty);
        }

        public static void SetIsBusy(DependencyObject element, bool value)
        {
            element.SetValue(IsBusyProperty, value);
        }
    }
}

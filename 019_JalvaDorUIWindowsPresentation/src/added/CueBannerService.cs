using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// Shows a cue banner (a hint such as "Search") over an empty text box or combo box, in an adorner.
    /// </summary>
    public static class CueBannerService
    {
        public static readonly DependencyProperty CueBannerProperty = DependencyProperty.RegisterAttached(
            "CueBanner", typeof(object), typeof(CueBannerService), new FrameworkPropertyMetadata(null, OnCueBannerChanged));

        public static readonly DependencyProperty AlignToEditorProperty = DependencyProperty.RegisterAttached(
            "AlignToEditor", typeof(bool), typeof(CueBannerService), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty VisibilityBehaviorProperty = DependencyProperty.RegisterAttached(
            "VisibilityBehavior", typeof(CueBannerVisibilityBehavior), typeof(CueBannerService),
            new FrameworkPropertyMetadata(CueBannerVisibilityBehavior.HideOnText));

        private static readonly DependencyProperty AdornerProperty = DependencyProperty.RegisterAttached(
            "Adorner", typeof(CueBannerAdorner), typeof(CueBannerService), new FrameworkPropertyMetadata(null));

        public static object GetCueBanner(DependencyObject element)
        {
            return element.GetValue(CueBannerProperty);
        }

        public static void SetCueBanner(DependencyObject element, object value)
        {
            element.SetValue(CueBannerProperty, value);
        }

        public static bool GetAlignToEditor(DependencyObject element)
        {
            return (bool)element.GetValue(AlignToEditorProperty);
        }

        public static void SetAlignToEditor(DependencyObject element, bool value)
        {
            element.SetValue(AlignToEditorProperty, value);
        }

        public static CueBannerVisibilityBehavior GetVisibilityBehavior(DependencyObject element)
        {
            return (CueBannerVisibilityBehavior)element.GetValue(VisibilityBehaviorProperty);
        }

        public static void SetVisibilityBehavior(DependencyObject element, CueBannerVisibilityBehavior value)
        {
            element.SetValue(VisibilityBehaviorProperty, value);
        }

        private static void OnCueBannerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Control;
            if (control == null)
            {
                return;
            }
            control.Loaded -= OnControlChanged;
            control.GotKeyboardFocus -= OnControlChanged;
            control.LostKeyboardFocus -= OnControlChanged;
            control.RemoveHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnControlChanged));
            if (e.NewValue != null)
            {
                control.Loaded += OnControlChanged;
                control.GotKeyboardFocus += OnControlChanged;
                control.LostKeyboardFocus += OnControlChanged;
                control.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnControlChanged));
            }
            RemoveAdorner(control);
            Update(control);
        }

        private static void OnControlChanged(object sender, RoutedEventArgs e)
        {
            Update((Control)sender);
        }

        private static bool IsEmpty(Control control)
        {
            if (control is TextBox textBox)
            {
                return string.IsNullOrEmpty(textBox.Text);
            }
            if (control is PasswordBox passwordBox)
            {
                return passwordBox.SecurePassword.Length == 0;
            }
            if (control is ComboBox comboBox)
            {
                return comboBox.SelectedItem == null && string.IsNullOrEmpty(comboBox.Text);
            }
            return false;
        }

        private static void Update(Control control)
        {
            object cueBanner = GetCueBanner(control);
            bool show = cueBanner != null && IsEmpty(control) &&
                (GetVisibilityBehavior(control) == CueBannerVisibilityBehavior.HideOnText || !control.IsKeyboardFocusWithin);
            if (!show)
            {
                RemoveAdorner(control);
                return;
            }
            if (control.GetValue(AdornerProperty) != null)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(control);
            if (layer == null)
            {
                return;
            }
            var adorner = new CueBannerAdorner(control, cueBanner);
            layer.Add(adorner);
            control.SetValue(AdornerProperty, adorner);
        }

        private static void RemoveAdorner(Control control)
        {
            var adorner = (CueBannerAdorner)control.GetValue(AdornerProperty);
            if (adorner == null)
            {
                return;
            }
            AdornerLayer.GetAdornerLayer(control)?.Remove(adorner);
            control.ClearValue(AdornerProperty);
        }
    }
}

// The image of a button of the file manager (FileManagementControl sets it from the shell's image factory).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dialogs
{
    internal static class AttachedImage
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.RegisterAttached(
            "Image", typeof(ImageSource), typeof(AttachedImage), new FrameworkPropertyMetadata(null, OnImageChanged));

        public static ImageSource GetImage(DependencyObject element)
        {
            return (ImageSource)element.GetValue(ImageProperty);
        }

        public static void SetImage(DependencyObject element, ImageSource value)
        {
            element.SetValue(ImageProperty, value);
        }

        public static void SetImage(DependencyObject element, object value)
        {
            SetImage(element, value as ImageSource);
        }

        /// <summary>A content control without content of its own shows the image.</summary>
        private static void OnImageChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var control = element as ContentControl;
            if (control == null || (control.Content != null && !(control.Content is Image)))
                return;
            var image = control.Content as Image ?? new Image { Width = 16, Height = 16, Stretch = Stretch.Uniform };
            image.Source = (ImageSource)e.NewValue;
            control.Content = image;
        }
    }
}

// Missing from the first commit: written from its callers (ImageSourceFactory, the file windows): WPF image sources
// from image file bytes and from GDI+ bitmaps.
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalvaDor.UI.Windows.Presentation.Images
{
    internal static class ImageUtilities
    {
        public static BitmapSource GetBitmapSourceFromBytes(byte[] bytes)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(bytes);
            image.EndInit();
            image.Freeze();
            return image;
        }

        public static BitmapSource GetBitmapSourceFromDrawingBitmap(System.Drawing.Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        /// <summary>An image source from an image resource as the providers give it: file bytes or a GDI+ bitmap.</summary>
        public static ImageSource GetImageSource(object image)
        {
            if (image == null)
                return null;
            var source = image as ImageSource;
            if (source != null)
                return source;
            var bytes = image as byte[];
            if (bytes != null)
                return GetBitmapSourceFromBytes(bytes);
            return GetBitmapSourceFromDrawingBitmap((System.Drawing.Bitmap)image);
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);
    }
}

/*
 * Turns image resources, either byte arrays or System.Drawing bitmaps, into WPF ImageSource
 * objects. Byte arrays of up to 10 KB are cached per thread in a MemoryCache keyed by the Base64
 * MD5 hash of their content. Identical bytes requested again on the same thread reuse one
 * ImageSource, while larger arrays and bitmaps are converted on every call.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.Caching;
using System.Security.Cryptography;
using System.Windows.Media;
using JalvaDor.UI.Windows.Presentation.Images;
using JalvaDor.Windows.Contracts.UI.Images;

namespace App.Shell
{
    [Export(typeof(IImageSourceFactory))]
    internal sealed class ImageSourceFactory : IImageSourceFactory
    {
        #region Dependencies

        /// <summary>
        /// ThreadStatic gives each thread its own cache. The field starts null on every thread and
        /// is created lazily on first use.
        /// </summary>
        [ThreadStatic]
        private static MemoryCache _imageSourceMemoryCache;

        #endregion

        #region Private methods

        private static MemoryCache GetImageSourceMemoryCache()
        {
            if (_imageSourceMemoryCache != null)
                return _imageSourceMemoryCache;

            // The cache checks its memory use every 30 seconds and trims entries once it passes 5
            // percent of physical memory.
            var settings = new NameValueCollection();
            settings["pollingInterval"] = "00:00:30";
            settings["physicalMemoryLimitPercentage"] = "5";
            _imageSourceMemoryCache = new MemoryCache("ImageSourceCache", settings);
            return _imageSourceMemoryCache;
        }

        private ImageSource GetImageSourceFromBytes(byte[] bytes)
        {

            // The cutoff is 10,240 bytes: an array of exactly that length is cached, one of 10,241
            // bytes is decoded fresh on each call.
            if (bytes.Length > (10 * 1024)) return ImageUtilities.GetBitmapSourceFromBytes(bytes);

            MemoryCache imageSourceMemoryCache = GetImageSourceMemoryCache();
            string md5Hash = ToMd5Hash(bytes);

            var result = imageSourceMemoryCache.Get(md5Hash) as ImageSource;

            if (result != null)
                return result;

            result = ImageUtilities.GetBitmapSourceFromBytes(bytes);
            // The indexer adds the entry with no expiration, so it stays until the cache trims it
            // under memory pressure.
            imageSourceMemoryCache[md5Hash] = result;

            return result;
        }

        private ImageSource GetImageSourceFromDrawingBitmap(System.Drawing.Bitmap bitmap)
        {
            return ImageUtilities.GetBitmapSourceFromDrawingBitmap(bitmap);
        }
        #endregion

        #region IImageSourceFactory

        public ImageSource GetImageSource(object resource)
        {
            // A null resource gives a null image instead of an exception.
            if (resource == null)
                return null;

            var bytes = resource as byte[];
            if (bytes != null) return GetImageSourceFromBytes(bytes);

            var bitmap = resource as System.Drawing.Bitmap;
            if (bitmap != null) return GetImageSourceFromDrawingBitmap(bitmap);

            // Any resource that is neither a byte array nor a Bitmap ends here with an exception.
            throw new Exception();
        }
        private static string ToMd5Hash(byte[] bytes)
        {
            var md5 = MD5.Create();

            byte[] data = md5.ComputeHash(bytes);
            md5.Dispose();

            // The 16-byte digest becomes a 24-character Base64 string, which serves as the cache
            // key.
            return Convert.ToBase64String(data);
        }
        #endregion
    }
}

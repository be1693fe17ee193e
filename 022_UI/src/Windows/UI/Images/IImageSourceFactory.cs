/*
 * Contract turning an arbitrary object into a WPF ImageSource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalvaDor.Windows.Contracts.UI.Images {
    public interface IImageSourceFactory {
        ImageSource GetImageSource(object data);
    }
}

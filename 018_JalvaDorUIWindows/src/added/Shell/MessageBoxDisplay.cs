// Missing from the first commit: written from its callers. MessageBoxDisplay is the facade that MessageBoxAdapter
// calls, over MessageBoxWindow (the WPF message box); MessageBoxImages gives the system's message box icons to the
// dialogs that show one; StringIndex names the system's button texts that MessageBoxWindow loads from user32.dll.
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using JalvaDor.UI.Windows.MessageBox;
using JalvaDor.Windows.Contracts.UI.MessageBox;

internal static class MessageBoxDisplay
{
    public static MessageBoxUIResult Show(string messageBoxText, string caption)
        => Show(null, messageBoxText, caption, MessageBoxUIButton.OK, MessageBoxUIImage.None, MessageBoxUIResult.None, MessageBoxUIOptions.None);

    public static MessageBoxUIResult Show(Window owner, string messageBoxText, string caption)
        => Show(owner, messageBoxText, caption, MessageBoxUIButton.OK, MessageBoxUIImage.None, MessageBoxUIResult.None, MessageBoxUIOptions.None);

    public static MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton buttons)
        => Show(null, messageBoxText, caption, buttons, MessageBoxUIImage.None, MessageBoxUIResult.None, MessageBoxUIOptions.None);

    public static MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton buttons)
        => Show(owner, messageBoxText, caption, buttons, MessageBoxUIImage.None, MessageBoxUIResult.None, MessageBoxUIOptions.None);

    public static MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton buttons, MessageBoxUIImage icon)
        => Show(null, messageBoxText, caption, buttons, icon, MessageBoxUIResult.None, MessageBoxUIOptions.None);

    public static MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton buttons, MessageBoxUIImage icon)
        => Show(owner, messageBoxText, caption, buttons, icon, MessageBoxUIResult.None, MessageBoxUIOptions.None);

    public static MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton buttons, MessageBoxUIImage icon, MessageBoxUIResult defaultResult)
        => Show(null, messageBoxText, caption, buttons, icon, defaultResult, MessageBoxUIOptions.None);

    public static MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton buttons, MessageBoxUIImage icon, MessageBoxUIResult defaultResult)
        => Show(owner, messageBoxText, caption, buttons, icon, defaultResult, MessageBoxUIOptions.None);

    public static MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton buttons, MessageBoxUIImage icon, MessageBoxUIResult defaultResult, MessageBoxUIOptions options)
        => Show(null, messageBoxText, caption, buttons, icon, defaultResult, options);

    /// <summary>Shows the message box, owned by the given window or else by the application's main window, and returns the button chosen.</summary>
    public static MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton buttons, MessageBoxUIImage icon, MessageBoxUIResult defaultResult, MessageBoxUIOptions options)
    {
        if (owner == null && Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            owner = Application.Current.MainWindow;
        var window = new MessageBoxWindow(owner, messageBoxText, caption, buttons, icon, defaultResult, options, false);
        window.ShowDialog();
        return window.MessageBoxResult;
    }
}

internal static class MessageBoxImages
{
    static readonly Dictionary<MessageBoxUIImage, BitmapSource> cache = new Dictionary<MessageBoxUIImage, BitmapSource>();

    /// <summary>The system icon of a message box image (Hand/Error, Question, Exclamation/Warning, Asterisk/Information); null for None.</summary>
    public static BitmapSource GetImage(MessageBoxUIImage image)
    {
        Icon icon;
        switch (image)
        {
            case MessageBoxUIImage.Error: icon = SystemIcons.Error; break;
            case MessageBoxUIImage.Question: icon = SystemIcons.Question; break;
            case MessageBoxUIImage.Warning: icon = SystemIcons.Warning; break;
            case MessageBoxUIImage.Information: icon = SystemIcons.Information; break;
            default: return null;
        }
        lock (cache)
        {
            BitmapSource source;
            if (!cache.TryGetValue(image, out source))
            {
                source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                cache.Add(image, source);
            }
            return source;
        }
    }
}

namespace JalvaDor.UI.Windows.MessageBox
{
    /// <summary>The buttons whose texts MessageBoxWindow loads from user32.dll.</summary>
    internal enum StringIndex { Ok, Cancel, Abort, Retry, Ignore, Yes, No, Help }
}

// Added: the pieces of Win32Utilities that JalvaDor.UI.Windows's file views call (owner windows, child windows, error texts).
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace JalvaDor.UI.Windows.Utilities.Win32
{
    public static partial class Win32Utilities
    {
        /// <summary>Gets the system message of an error code that concerns the named file.</summary>
        public static string GetErrorMessage(int error, string name) => string.Format("{0}: {1}", name, GetErrorMessage(error));

        /// <summary>The window that holds the element, as a Windows Forms dialog owner (null when the element is in no window).</summary>
        public static System.Windows.Forms.IWin32Window GetIWin32Window(DependencyObject element)
        {
            Window window = element != null ? Window.GetWindow(element) : null;
            if (window == null)
                return null;
            return new WindowHandleWrapper(new WindowInteropHelper(window).Handle);
        }

        /// <summary>Finds a window under the parent (at any depth) with the class name and the window name; null names match any.</summary>
        public static IntPtr FindChildWindow(IntPtr parent, IntPtr childAfter, string className, string windowName)
        {
            IntPtr found = FindWindowEx(parent, childAfter, className, windowName);
            if (found != IntPtr.Zero || parent == IntPtr.Zero)
                return found;
            EnumChildWindows(parent, (child, lParam) =>
            {
                if (className != null && !string.Equals(GetWindowClassName(child), className, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (windowName != null && !string.Equals(GetWindowTitle(child), windowName, StringComparison.Ordinal))
                    return true;
                found = child;
                return false;
            }, IntPtr.Zero);
            return found;
        }

        private static string GetWindowClassName(IntPtr window)
        {
            var buffer = new StringBuilder(256);
            GetClassName(window, buffer, buffer.Capacity);
            return buffer.ToString();
        }

        private static string GetWindowTitle(IntPtr window)
        {
            var buffer = new StringBuilder(512);
            GetWindowText(window, buffer, buffer.Capacity);
            return buffer.ToString();
        }

        private sealed class WindowHandleWrapper : System.Windows.Forms.IWin32Window
        {
            public WindowHandleWrapper(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }

        private delegate bool EnumWindowsCallback(IntPtr window, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumChildWindows(IntPtr parent, EnumWindowsCallback callback, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr window, StringBuilder className, int maxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr window, StringBuilder text, int maxCount);
    }
}

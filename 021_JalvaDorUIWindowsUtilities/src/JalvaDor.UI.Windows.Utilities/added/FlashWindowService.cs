// Added: written from its caller (the bulk progress window, 018): flashes a window's taskbar button until the window comes
// to the foreground, so that a question of a running operation is seen.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace JalvaDor.UI.Windows.Utilities.Win32
{
    public sealed class FlashWindowService
    {
        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        private readonly Window window;

        public FlashWindowService(Window window)
        {
            this.window = window ?? throw new ArgumentNullException(nameof(window));
        }

        /// <summary>Whether the system flashes windows (Windows, not Mono elsewhere).</summary>
        public static bool IsPlatformSupported => Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>Flashes the window's caption and taskbar button until it is brought to the foreground.</summary>
        public void StartFlashing()
        {
            var info = new FLASHWINFO
            {
                hwnd = new WindowInteropHelper(window).Handle,
                dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG,
                uCount = uint.MaxValue,
                dwTimeout = 0
            };
            info.cbSize = (uint)Marshal.SizeOf(info);
            if (info.hwnd != IntPtr.Zero)
                FlashWindowEx(ref info);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);
    }
}

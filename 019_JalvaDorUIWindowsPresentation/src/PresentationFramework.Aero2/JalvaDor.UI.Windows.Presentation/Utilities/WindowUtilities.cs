using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Utilities.Native;
using JalvaDor.UI.Windows.Utilities.Native.Constants;

namespace JalvaDor.UI.Windows.Presentation.Utilities
{
    /// <summary>
    /// Helpful methods for dealing with native windows and elements.
    /// </summary>
    public static class WindowUtilities
    {
        #region Interop Enums

        private enum GWL
        {
            GWL_STYLE = (-16)
        }

        private enum WS
        {
            WS_SYSMENU = 0x00080000
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int value);
        #endregion

        /// <summary>
        /// Hides the close button of the window.
        /// </summary>
        /// <param name="window">The native window.</param>
        public static void HideCloseButton(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var value = GetWindowLong(hwnd, (int)GWL.GWL_STYLE);
            SetWindowLong(hwnd, (int)GWL.GWL_STYLE, (value & ~(int)WS.WS_SYSMENU));
        }

        /// <summary>
        /// Gets whether or not the <see cref="Window"/> is currently 
        /// being shown as a dialog.
        /// </summary>
        /// <param name="window">The window to check.</param>
        /// <returns><c>true</c> if the window is shown as a dialog;
        /// <c>false</c> if it is not showing or not shown as a dialog.</returns>
        public static bool GetShowingAsDialog(this Window window)
        {
            if(showingAsDialogField == null)
            {
                showingAsDialogField = typeof (Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance);
            }
            if(showingAsDialogField == null) return false;
            return (bool) showingAsDialogField.GetValue(window);
        }

        private static FieldInfo showingAsDialogField;

        /// <summary>
        /// Closes the specified <see cref="Window" />, ensuring that its owner window
        /// receives focus.  This is a work-around that addresses the behavior of .NET exhibited in the following scenario:
        /// window1.Show(); window2.Owner == window1; 
        /// window2.Show(); window2.Close(); window1.Focus();
        /// ...results in window1 not receiving focus due to window2 closing (itself should not affect window1, so maybe a framework bug).
        /// </summary>
        /// <param name="window">The window to close.</param>
        public static void CloseGracefully(this Window window)
        {
            if (window == null) return;
            if(window.GetShowingAsDialog())
            {
                var owner = window.Owner;
                if(owner != null && owner.IsLoaded) owner.Activate();
            }
            window.Close();
        }
        /// <summary>
        /// The DPI of your primary monitor.
        /// </summary>
        /// <remarks>This cannot change unless the machine is restarted.</remarks>
        public static int Dpi
        {
            get
            {
                if (!dpiInitialized)
                {
                    lock (dpiLocker)
                    {
                        if (!dpiInitialized)
                        {
                            using (var screenDc = User32.GetDC(IntPtr.Zero))
                            {
                                if (screenDc.IsInvalid)
                                {
                                    throw new System.ComponentModel.Win32Exception(); // calls GetLastError and creates an error message                        
                                }
                                dpi = Gdi32.GetDeviceCaps(screenDc, DeviceCap.LOGPIXELSY);
                                dpiInitialized = true;
                            }
                        }
                    }
                }
                return dpi;
            }
        }

        private static bool dpiInitialized;
        private static int dpi;
        private static readonly object dpiLocker = new object();

        /// <summary>
        /// The pixels per DIP (density-independent pixels), based on 96 DPI.
        /// </summary>
        public static float PixelsPerDip => Dpi/96.0f;
    }
}

/*
 * Orders WPF windows by the desktop's top-to-bottom z-order. Each window's native handle is mapped
 * to its window, then the top-level window chain is walked from the topmost handle, yielding
 * mapped windows as met.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using JalvaDor.UI.Windows.Utilities.Native;
using JalvaDor.UI.Windows.Utilities.Native.Constants;

namespace JalvaDor.UI.Windows.Utilities.Win32
{
    public static partial class Win32Utilities
    {
        #region Methods

        #region Public

        public static IEnumerable<Window> WindowsZOrder(this IEnumerable<Window> windows)
        {
            // Because this is an iterator, the null check runs only when enumeration starts, not
            // at the call.
            if (windows == null)
            {
                throw new ArgumentNullException(nameof(windows));
            }

            var windowHandles = new Dictionary<IntPtr, Window>();
            foreach (var window in windows)
            {
                var source = (HwndSource)PresentationSource.FromVisual(window);
                // Windows without a presentation source, such as ones not yet shown, are left out
                // of the result.
                if (source != null)
                {
                    windowHandles[source.Handle] = window;
                }
            }

            for (IntPtr handle = User32.GetTopWindow(IntPtr.Zero);
                handle != IntPtr.Zero;
                handle = User32.GetWindow(handle, GetWindowCmd.GW_HWNDNEXT))
            {
                Window window;
                if (!windowHandles.TryGetValue(handle, out window))
                {
                    continue;
                }

                yield return window;
            }
        }

        #endregion

        #endregion
    }
}

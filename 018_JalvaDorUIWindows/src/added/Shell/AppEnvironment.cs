// Missing from the first commit: written from its caller (ShellWindow), which shows the operations area only while
// AppEnvironment.IsEnabled and asks again when the system settings, the theme or the desktop composition change.
using System;
using System.Runtime.InteropServices;

namespace Dialogs
{
    internal static class AppEnvironment
    {
        /// <summary>The main window listens to the window messages of the whole UI thread.</summary>
        public static bool UseGlobalListener => true;

        /// <summary>Whether the desktop composition (DWM) is on, under which the operations area is drawn.</summary>
        public static bool IsEnabled
        {
            get
            {
                try
                {
                    bool enabled;
                    return DwmIsCompositionEnabled(out enabled) == 0 && enabled;
                }
                catch (DllNotFoundException)
                {
                    return false;
                }
                catch (EntryPointNotFoundException)
                {
                    return false;
                }
            }
        }

        [DllImport("dwmapi.dll")]
        static extern int DwmIsCompositionEnabled(out bool enabled);
    }
}

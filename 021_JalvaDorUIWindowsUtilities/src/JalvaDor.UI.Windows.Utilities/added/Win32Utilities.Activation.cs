// Added: the piece of Win32Utilities that the bulk progress window (018) calls when it closes.
using System.Linq;
using System.Windows;

namespace JalvaDor.UI.Windows.Utilities.Win32
{
    public static partial class Win32Utilities
    {
        /// <summary>Whether the application is the one the user works in: one of its windows is active.</summary>
        public static bool IsActive(Application application)
        {
            return application != null && application.Windows.Cast<Window>().Any(window => window.IsActive);
        }
    }
}

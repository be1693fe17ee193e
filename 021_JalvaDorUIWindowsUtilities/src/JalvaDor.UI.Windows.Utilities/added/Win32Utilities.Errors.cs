// Added: the piece of Win32Utilities that JalvaDor.Core.Windows calls.
using System.ComponentModel;

namespace JalvaDor.UI.Windows.Utilities.Win32
{
    public static partial class Win32Utilities
    {
        /// <summary>Gets the system message of a Win32 error code.</summary>
        public static string GetErrorMessage(int error) => new Win32Exception(error).Message;
    }
}

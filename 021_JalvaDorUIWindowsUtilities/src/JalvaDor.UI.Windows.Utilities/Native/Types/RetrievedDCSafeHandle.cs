using System;
using Microsoft.Win32.SafeHandles;

namespace JalvaDor.UI.Windows.Utilities.Native.Types
{
    /// <summary>A device context retrieved by <see cref="User32.GetDC"/> for the screen; released with ReleaseDC.</summary>
    public sealed class RetrievedDCSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public RetrievedDCSafeHandle() : base(true) { }

        protected override bool ReleaseHandle()
        {
            return User32.ReleaseDC(IntPtr.Zero, handle) != 0;
        }
    }
}

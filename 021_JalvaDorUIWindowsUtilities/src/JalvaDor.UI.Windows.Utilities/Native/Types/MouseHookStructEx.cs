/*
 * Mirrors the Win32 extended mouse hook structure; sequential layout maps fields by position, so
 * their order must not change.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace JalvaDor.UI.Windows.Utilities.Native.Types
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MouseHookStructEx
    {
        public Point pt;
        public IntPtr hwnd;
        public int wHitTestCode;
        public IntPtr dwExtraInfo;
        public int mouseData;
    }
}

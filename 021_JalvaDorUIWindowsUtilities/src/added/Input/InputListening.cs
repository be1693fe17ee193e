// Missing from the first commit: written from its callers (018 ShellWindow, ShellHost and the windows that close
// their pop-ups on a click elsewhere). Thread hooks of the UI thread hand its window messages, mouse clicks and
// key presses to the listeners.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JalvaDor.UI.Windows.Utilities.Native.Types;

namespace JalvaDor.UI.Windows.Utilities.Input
{
    /// <summary>A listener of the window messages of the UI thread; true when it handled the message.</summary>
    public delegate bool HookWndProcDelegate(ref Message message);

    /// <summary>A mouse button pressed anywhere in the application, at its screen location.</summary>
    public class InputListenerMouseEventArgs : MouseEventArgs
    {
        public InputListenerMouseEventArgs(MouseButtons button, int x, int y) : base(button, 1, x, y, 0) { }

        /// <summary>Keeps the click from its window.</summary>
        public bool EatMouse { get; set; }
    }

    /// <summary>A key pressed anywhere in the application; EatKey keeps it from its window.</summary>
    public class InputListenerKeyEventArgs : KeyEventArgs
    {
        public InputListenerKeyEventArgs(Keys keyData) : base(keyData) { }

        public bool EatKey { get; set; }
    }

    /// <summary>Hands every window message sent on the UI thread to the registered listeners.</summary>
    public static class WindowListeningService
    {
        static readonly List<HookWndProcDelegate> listeners = new List<HookWndProcDelegate>();
        static NativeHooks.HookProc hookProc;
        static IntPtr hook;

        public static void RegisterGlobalListener(HookWndProcDelegate listener)
        {
            listeners.Add(listener);
            if (hook == IntPtr.Zero)
            {
                hookProc = OnCallWndProc;
                hook = NativeHooks.Set(NativeHooks.WH_CALLWNDPROC, hookProc);
            }
        }

        public static void UnregisterGlobalListener(HookWndProcDelegate listener)
        {
            listeners.Remove(listener);
            if (listeners.Count == 0)
                Shutdown();
        }

        public static void Shutdown()
        {
            listeners.Clear();
            NativeHooks.Unset(ref hook);
        }

        static IntPtr OnCallWndProc(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0)
            {
                var data = (NativeHooks.CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeHooks.CWPSTRUCT));
                Message message = Message.Create(data.hwnd, data.message, data.wParam, data.lParam);
                foreach (HookWndProcDelegate listener in listeners.ToArray())
                {
                    if (listener(ref message))
                        break;
                }
            }
            return NativeHooks.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }
    }

    /// <summary>Raises the mouse clicks and key presses of the UI thread, whichever window they go to.</summary>
    public static class InputListeningService
    {
        static EventHandler<InputListenerMouseEventArgs> mouseDown;
        static EventHandler<InputListenerKeyEventArgs> keyDown;
        static NativeHooks.HookProc mouseProc, keyProc;
        static IntPtr mouseHook, keyHook;

        public static event EventHandler<InputListenerMouseEventArgs> MouseDown
        {
            add
            {
                mouseDown += value;
                if (mouseHook == IntPtr.Zero)
                {
                    mouseProc = OnMouse;
                    mouseHook = NativeHooks.Set(NativeHooks.WH_MOUSE, mouseProc);
                }
            }
            remove { mouseDown -= value; }
        }

        public static event EventHandler<InputListenerKeyEventArgs> KeyDown
        {
            add
            {
                keyDown += value;
                if (keyHook == IntPtr.Zero)
                {
                    keyProc = OnKey;
                    keyHook = NativeHooks.Set(NativeHooks.WH_KEYBOARD, keyProc);
                }
            }
            remove { keyDown -= value; }
        }

        public static void Shutdown()
        {
            mouseDown = null;
            keyDown = null;
            NativeHooks.Unset(ref mouseHook);
            NativeHooks.Unset(ref keyHook);
        }

        static IntPtr OnMouse(int code, IntPtr wParam, IntPtr lParam)
        {
            const int WM_LBUTTONDOWN = 0x0201, WM_RBUTTONDOWN = 0x0204, WM_MBUTTONDOWN = 0x0207;
            const int WM_NCLBUTTONDOWN = 0x00A1, WM_NCRBUTTONDOWN = 0x00A4, WM_NCMBUTTONDOWN = 0x00A7;
            var handler = mouseDown;
            if (code >= 0 && handler != null)
            {
                MouseButtons button = MouseButtons.None;
                switch (wParam.ToInt32())
                {
                    case WM_LBUTTONDOWN: case WM_NCLBUTTONDOWN: button = MouseButtons.Left; break;
                    case WM_RBUTTONDOWN: case WM_NCRBUTTONDOWN: button = MouseButtons.Right; break;
                    case WM_MBUTTONDOWN: case WM_NCMBUTTONDOWN: button = MouseButtons.Middle; break;
                }
                if (button != MouseButtons.None)
                {
                    var data = (MouseHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseHookStruct));
                    var args = new InputListenerMouseEventArgs(button, data.pt.X, data.pt.Y);
                    handler(null, args);
                    if (args.EatMouse)
                        return new IntPtr(1);
                }
            }
            return NativeHooks.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        static IntPtr OnKey(int code, IntPtr wParam, IntPtr lParam)
        {
            var handler = keyDown;
            // bit 31 of lParam is set when the key goes up
            if (code >= 0 && handler != null && (lParam.ToInt64() & 0x80000000L) == 0)
            {
                var args = new InputListenerKeyEventArgs((Keys)wParam.ToInt32() | Control.ModifierKeys);
                handler(null, args);
                if (args.EatKey)
                    return new IntPtr(1);
            }
            return NativeHooks.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }
    }

    static class NativeHooks
    {
        public const int WH_KEYBOARD = 2, WH_CALLWNDPROC = 4, WH_MOUSE = 7;

        public delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        public struct CWPSTRUCT { public IntPtr lParam; public IntPtr wParam; public int message; public IntPtr hwnd; }

        public static IntPtr Set(int type, HookProc proc) => SetWindowsHookEx(type, proc, IntPtr.Zero, GetCurrentThreadId());

        public static void Unset(ref IntPtr hook)
        {
            if (hook == IntPtr.Zero) return;
            UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        static extern int GetCurrentThreadId();
    }
}

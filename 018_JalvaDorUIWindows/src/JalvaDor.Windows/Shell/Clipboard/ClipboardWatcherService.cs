using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using JalvaDor.Contracts.Shell.Clipboard;

namespace App.Shell {
   /// <summary>
   /// Provides an <see cref="IClipboardWatcherService" /> instance.
   /// </summary>
   [Export( typeof( IClipboardWatcherService ) )]
   internal sealed class ClipboardWatcherService : IClipboardWatcherService, IDisposable {
      /// <summary>
      /// Holds the pointer to the first clipboard viewer.
      /// </summary>
      private IntPtr cbViewerNext = IntPtr.Zero;

      /// <summary>
      /// Holds the handle for the window created with this service instance.
      /// </summary>
      private IntPtr windowHandle = IntPtr.Zero;

      /// <summary>
      /// Replaces the current clipboard viewer window with the specified window.
      /// </summary>
      /// <param name="hWndNewViewer">Holds the handle of the window that will become the new clipboard viewer.</param>
      /// <returns>If the function succeeds, the return value identifies the window that was the first in the clipboard viewer chain. The application should save this handle, which should be processed if ChangeClipboardChain is called later. If the function fails, the return value is NULL.</returns>
      [DllImport( "user32.dll", EntryPoint = "SetClipboardViewer" )]
      protected static extern IntPtr SetClipboardViewer( IntPtr hWndNewViewer );

      /// <summary>
      /// Removes the specified window from the chain of clipboard viewers.
      /// </summary>
      /// <param name="hWndRemove">Holds the handle of the window to remove from the clipboard viewer chain.</param>
      /// <param name="hWndNewNext">Holds the handle of the window that follows the hWndRemove parameter in the clipboard viewer chain.</param>
      /// <returns>If the function succeeds, the return value is nonzero.</returns>
      [DllImport( "user32.dll", EntryPoint = "ChangeClipboardChain", CharSet = CharSet.Auto )]
      public static extern bool ChangeClipboardChain( IntPtr hWndRemove, IntPtr hWndNewNext );

      /// <summary>
      /// Sends the specified message to a window or windows. The SendMessage function calls the window procedure for the specified window and
      /// does not return until the window procedure has processed the message.
      /// </summary>
      /// <param name="hWnd">Handle to the window whose window procedure will receive the message.</param>
      /// <param name="Msg">Specifies the message to be sent.</param>
      /// <param name="wParam">Specifies additional message-specific information.</param>
      /// <param name="lParam">Specifies additional message-specific information.</param>
      /// <returns>The return value specifies the result of the message processing; it depends on the message sent.</returns>
      [DllImport( "user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto )]
      public static extern IntPtr SendMessage( IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam );

      /// <summary>
      /// Begins to monitor the system clipboard.
      /// </summary>
      public void Start() {
         WindowInteropHelper helper = new WindowInteropHelper( Application.Current.MainWindow );

         this.windowHandle = helper.Handle;
         this.cbViewerNext = SetClipboardViewer( this.windowHandle );

         HwndSource.FromHwnd( this.windowHandle ).AddHook( this.WindowProc );
      }

      /// <summary>
      /// Stops this clipboard monitoring instance.
      /// </summary>
      public void Stop() {
         if ( this.windowHandle != IntPtr.Zero ) {
            // Stop listening to the window's messages
            HwndSource.FromHwnd( this.windowHandle ).RemoveHook( this.WindowProc );

            // Remove ourself from the clipboard viewer chain
            ChangeClipboardChain( this.windowHandle, this.cbViewerNext );

            this.cbViewerNext = IntPtr.Zero;
            this.windowHandle = IntPtr.Zero;
         }
      }

      /// <summary>
      /// Allows monitoring the Windows system clipboard, for changes
      /// </summary>
      public event EventHandler ClipboardChanged;

      /// <summary>
      /// Called when a window handles a messages
      /// </summary>
      private IntPtr WindowProc( IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled ) {
         switch ( msg ) {
            case 0x0308://WM_DRAWCLIPBOARD
               this.OnClipboardChanged();

               SendMessage( this.cbViewerNext, msg, wParam, lParam );

               handled = true;
               break;

            case 0x030D://WM_CHANGECBCHAIN
               if ( wParam == this.cbViewerNext )
                  this.cbViewerNext = lParam;

               else
                  SendMessage( this.cbViewerNext, msg, wParam, lParam );

               handled = true;
               break;

            default:
               break;
         }

         return IntPtr.Zero;
      }

      /// <summary>
      /// Raises the clipboard changed event.
      /// </summary>
      private void OnClipboardChanged() {
         this.ClipboardChanged?.Invoke( this, EventArgs.Empty );
      }

      /// <summary>
      /// Disposes this <see cref="ClipboardWatcherService"/> instance.
      /// </summary>
      public void Dispose() {
         this.Stop();
      }
   }
}

/*
 * Runs one background operation at a time and blocks the calling thread until that operation
 * stops. Run validates the request, marks the runner busy, builds a status dialog on the owner
 * window's dispatcher and starts the operation. It then waits on SyncLock until OperationStopped
 * clears the busy flag and pulses. When GetRetryCount is positive, the wait cursor is set and a
 * one-shot timer pulses the wait after that many milliseconds; if the operation is still busy, the
 * dialog is then shown modally. When Run finishes, it disposes the timer, restores the cursor and
 * passes the saved stop arguments to the request's stop handler.
 */
using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts;
using WPFCursors = System.Windows.Input.Cursors;
using WPFMouse = System.Windows.Input.Mouse;
using WPFCursor = System.Windows.Input.Cursor;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Shell;
using JalvaDor.Windows.Contracts.UI.MessageBox;

/// <summary>
/// Operation runner.
/// Runs background operations and pops up a status window after the allotted delay.
/// Implements a guarantee of at most one operation running at the same time.
/// </summary>
internal sealed partial class OperationRunner<TResult> :
    JalvaDor.Contracts.Operations.IOperationService
{
    #region IOperationService

    /// <summary>
    /// Returns the runner itself, which is the object Run locks while it checks and sets the busy
    /// flag; the wait and pulse handshake uses the separate SyncLock object.
    /// </summary>
    public object
        SyncRoot
    {
        get { return this; }
    }

    /// <summary>
    /// Read without a lock, so the result can change right after it is returned.
    /// </summary>
    public bool
        IsBusy
    {
        get { return IsBusyFlag_; }
    }

    internal void
        Run
    (
        /// <summary>
        /// Operation definition.
        /// </summary>
        OperationDefinition<TResult> request
    )
    {
        var
            state = new RunState ();

        state.request = request;
        state.owner   = this;

        // Validation and the tag check both run before the busy flag is touched, so a rejected
        // request never leaves the runner busy.
        state.request.Validate ();

        // The tag may be null or a UserControl; BuildDialog later uses it as the content of the
        // dialog entry.
        if ( state.request.GetTag () != null && !(state.request.GetTag () is UserControl) )
            throw new InvalidOperationException ( ResourceStrings.GetString ( 1711094258 ) );

        // Display progress window ?
        bool
            displayProgressWindow = true;

        // A value of zero or less turns off the wait cursor, the timer and the delayed dialog; a
        // positive value is also the delay, e.g. 500 pops the dialog after half a second if the
        // operation is still busy.
        if ( state.request.GetRetryCount () <= 0 )
            displayProgressWindow = false;

        // The check and the set of the busy flag happen under one lock, so of two concurrent calls
        // the second throws InvalidOperationException and the first keeps running.
        var isAcquired = false;
        try
        {
            Monitor.Enter(this, ref isAcquired);
            if ( IsBusyFlag_ )
                throw new InvalidOperationException ();
            IsBusyFlag_ = true;
        }
        finally
        {
            if (isAcquired) Monitor.Exit(this);
        }

        // Clears cursor and stop state left over from an earlier run before the new operation can
        // raise Stopped.
        OldCursor_              = default (WPFCursor);
        CursorOverridden_       = false;
        OperationStopEventArgs_ = null;

        var operation = new OperationHandle<TResult> ();
        operation.SetSyncWork ( state.request.GetSyncWork () );
        operation.SetAsyncWork ( state.request.GetAsyncWork () );
        operation.SetCompletion ( state.request.GetCompletion () );
        state.operation = operation;

        // Subscribing before the operation starts ensures that an operation which stops at once
        // still reaches OperationStopped.
        state.operation.Stopped += OperationStopped;

        // The request's state is used as the owner when it is not null, otherwise the shell's
        // dialog owner; either one must be a Window or the cast throws.
        state.dialogOwner = ((Window)(state.request.GetState () ?? ShellService_.DialogOwner));
        state.dialog      = null;

        // Invoke is synchronous, so the dialog exists on the owner's UI thread before the
        // operation starts.
        state.dialogOwner.Dispatcher.Invoke ( new Action ( state.BuildDialog ) );

        OperationStopEventArgs_ = null;

        // Start background operation
        state.operation.Run ();

        state.dialogResult = default (bool?);
        state.timer        = null;

        if ( displayProgressWindow )
        {
            SetWaitCursorInUI ();

            // Timer to gently pop the progress window after allotted delay
            state.timer = new Timer ( new TimerCallback ( state.OnTimerElapsed ) );

            // A period of -1 ms makes the timer fire only once.
            state.timer.Change ( TimeSpan.FromMilliseconds ( state.request.GetRetryCount () ), TimeSpan.FromMilliseconds ( -1 ) );
        }
        else if ( state.operation.IsCompleted )
        {
            // With no delayed dialog, the dialog is shown modally at once only if the operation
            // has already completed here.
            state.dialogOwner.Dispatcher.Invoke ( new Action ( state.ShowDialog ) );
        }

        bool                    dialog_shown = false;
        // Wait for the operation to complete.
        // Intentionally composed in a way that checks for completion on every wakeup; to catch spurious signals.
        while ( IsBusyFlag_ )
        {
            lock ( SyncLock )
            {
                // Rechecking inside the lock stops Run from waiting forever when the flag was
                // cleared and pulsed between the outer check and taking the lock.
                if ( IsBusyFlag_ )
                    Monitor.Wait ( SyncLock );
            }

            if ( !displayProgressWindow || dialog_shown )
                break;

            if ( !IsBusyFlag_ )
                break;

            // Invoke blocks this thread until the modal dialog is closed.
            state.dialogOwner.Dispatcher.Invoke ( new Action ( state.RestoreCursorAndShowDialog ) );

            dialog_shown = true;
        }

        // The timer may already have disposed itself in OnTimerElapsed; disposing it a second time
        // does no harm.
        if ( state.timer != null )
            state.timer.Dispose ();

        RestoreCursorInUI ();

        // The stop handler runs on the calling thread after the cursor is restored, and only if
        // the request has one and Stopped was actually raised.
        if ( state.request.GetStopHandler () == null )
            return;

        if ( OperationStopEventArgs_ == null )
            return;

        state.request.GetStopHandler ().Invoke ( OperationStopEventArgs_ );
    }
    #endregion

    #region operations

    private void
        SetWaitCursor ()
    {
        // Saves the current override so that RestoreCursor can put it back.
        OldCursor_          = WPFMouse.OverrideCursor;
        WPFMouse.OverrideCursor        = WPFCursors.Wait;
        CursorOverridden_   = true;
    }

    private void
        RestoreCursor ()
    {
        // Restores only while the override is still the wait cursor, so a cursor set by other code
        // in the meantime is left in place.
        if ( WPFMouse.OverrideCursor == WPFCursors.Wait )
            WPFMouse.OverrideCursor    = OldCursor_;
    }

    private void
        OperationStopped
    (
        object              sender,
        OperationStopEventArgs<TResult>
                            stopEventArgs
    )
    {
        // The handler is only subscribed to OperationHandle instances, so the cast holds.
        var
            asyncOperation = (OperationHandle<TResult>)sender;

        try
        {
            // Unsubscribe from the event
            asyncOperation.Stopped -= OperationStopped;

            // Save the event
            OperationStopEventArgs_ = stopEventArgs;

            // A cancelled operation shows no message, but the finally block still clears the busy
            // flag and wakes Run.
            if ( stopEventArgs.IsCancelled )
                return;

            // BeginInvoke posts the error box without waiting for it, so this handler returns at
            // once and the busy flag is cleared.
            if ( stopEventArgs.ErrorException != null )
            {
                ((Window)ShellService_.DialogOwner).Dispatcher.BeginInvoke
                (
                    (Action<Exception>) ShowMessageError,
                    new object [] { stopEventArgs.ErrorException }
                );
            }
        }
        finally
        {
            // Clearing the flag in finally ensures that Run wakes up even if code above throws.
            lock ( SyncLock )
            {
                IsBusyFlag_ = false;
                Monitor.PulseAll ( SyncLock );
            }
        }
    }

    /// <summary>
    /// With a single inner exception, only its message is returned. With three, for example, the
    /// result is a header followed by three lines, each formatted with its number from 1 to 3 and
    /// its message.
    /// </summary>
    private static string
        ExceptionToString
    (
        Exception           ex
    )
    {
        var
            aggregateException = ex as AggregateException;

        if ( aggregateException != null )
        {
            if ( aggregateException.InnerExceptions.Count == 1 )
                return aggregateException.InnerExceptions [ 0 ].Message;

            var
                exceptionMessageBuilder = new StringBuilder ( ResourceStrings.GetString ( 1711094189 ) );

            for ( int i = 0; i < aggregateException.InnerExceptions.Count; ++i )
                exceptionMessageBuilder.Append ( Environment.NewLine ).AppendFormat ( ResourceStrings.GetString ( 1711095361 ), i + 1, aggregateException.InnerExceptions [ i ].Message );

            return exceptionMessageBuilder.ToString ();
        }

        return ex.Message;
    }

    private void
        SetWaitCursorInUI ()
    {
        ShellService_.Invoke ( new Action ( SetWaitCursor ) );
    }

    private void
        RestoreCursorInUI ()
    {
        // Marshals to the UI only when this run overrode the cursor, and always clears both
        // fields, so a second call does nothing.
        if ( CursorOverridden_ )
            ShellService_.Invoke ( new Action ( RestoreCursor ) );

        CursorOverridden_   = false;
        OldCursor_          = null;
    }

    private void
        ShowMessageError
    (
        Exception           exception
    )
    {
        MessageBoxService_.Show ( ExceptionToString ( exception ), ResourceStrings.GetString ( 1711082723 ), MessageBoxUIButton.OK, MessageBoxUIImage.Error );
    }
    #endregion

    #region run state

    /// <summary>
    /// Bundles one call's request, operation, dialog and timer so that callbacks on the timer and
    /// dispatcher threads can reach them and the owner.
    /// </summary>
    private sealed class RunState
    {
        public Dialogs.OperationStatusWindow                 dialog;
        public OperationHandle<TResult>                      operation;
        public OperationDefinition<TResult>                  request;
        public OperationRunner<TResult>                      owner;
        public Timer                                         timer;
        public bool?                                         dialogResult;
        public Window                                        dialogOwner;

        internal void
            BuildDialog ()
        {
            var
                window = new Dialogs.OperationStatusWindow ();

            window.CurrentOperation ( operation );

            var
                entry = new ListEntry ();

            entry.SetTitle ( request.GetName () );
            entry.SetLabel ( request.GetKey () );
            entry.SetContent ( request.GetTag () );
            entry.SetCount ( request.GetRetryDelay () );
            entry.SetIndex ( request.GetRetryCount () );

            window.ViewModel ( entry );

            dialog = window;
        }

        /// <summary>
        /// Runs on a thread-pool thread and only wakes the waiting loop; Run itself decides whether
        /// to show the dialog.
        /// </summary>
        internal void
            OnTimerElapsed
        (
            object              timerState
        )
        {
            // Pulse to exit loop waiting for operation completion
            lock ( owner.SyncLock )
                Monitor.PulseAll ( owner.SyncLock );

            // Dispose of the timer while we are on it !
            timer.Dispose ();
        }

        internal void
            ShowDialog ()
        {
            dialogResult = owner.ShellService_.ShowModalDialog
            (
                new ShowDialogParameters ()
                {
                    Dialog = dialog,
                    DialogOwner = dialogOwner,
                }
            );
        }

        internal void
            RestoreCursorAndShowDialog ()
        {
            // The cursor is restored first so that the wait cursor is not shown over the modal
            // dialog.
            owner.RestoreCursorInUI ();

            dialogResult = owner.ShellService_.ShowModalDialog
            (
                new ShowDialogParameters ()
                {
                    Dialog = dialog,
                    DialogOwner = dialogOwner,
                }
            );
        }
    }
    #endregion

    #region fields

    /// <summary>
    /// Set by MEF composition; Run and the error path use these services without a null check, so
    /// the runner must be composed before use.
    /// </summary>
    [Import]
    private JalvaDor.Contracts.Shell.IShellService                  ShellService_;

    [Import]
    private JalvaDor.Windows.Contracts.UI.MessageBox.IMessageBoxService          MessageBoxService_;

    /// <summary>
    /// Used only for Wait and PulseAll between Run, OperationStopped and OnTimerElapsed.
    /// </summary>
    private readonly object                                             SyncLock = new object ();

    /// <summary>
    /// Volatile so that Run's loop sees a change made on the thread that raised Stopped, even
    /// outside the lock.
    /// </summary>
    private volatile bool                                               IsBusyFlag_;

    private WPFCursor                                                   OldCursor_;
    private bool                                                        CursorOverridden_;

    /// <summary>
    /// Written by OperationStopped on the thread that raises Stopped and read by Run after the wait
    /// loop ends.
    /// </summary>
    private OperationStopEventArgs<TResult>                             OperationStopEventArgs_;

    #endregion
}

// Missing from the first commit: written from its implementer (018 ShellHost) and its callers.
using System;

namespace JalvaDor.Contracts.Shell
{
    /// <summary>The application shell: the main window, its message loop and the UI thread.</summary>
    public interface IShellService
    {
        object DialogOwner { get; }
        event EventHandler Idle;
        void Initialize();
        int Run();
        void Shutdown();
        void AcquireApplicationLifetime();
        void RevokeApplicationLifetime();
        bool? ShowModalDialog(ShowDialogParameters arg);
        void SetWaitCursor();
        void RaiseIdle();
        void Invoke(Action action);
        void FrameLimitedBeginInvoke(Action action, FrameLimitedActionState state);
        void OpenUri(string uri);
    }
}

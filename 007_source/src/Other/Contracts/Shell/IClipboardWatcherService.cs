using System;

namespace JalvaDor.Contracts.Shell
{
    public interface IClipboardWatcherService
    {
        void Start();
        void Stop();
        event EventHandler ClipboardChanged;
    }
}

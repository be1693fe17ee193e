/*
 * Clipboard watcher with Start and Stop and a change event.
 */
using System;

namespace JalvaDor.Contracts.Shell.Clipboard
{
    public interface IClipboardWatcherService
    {
        void Start();
        void Stop();
        event EventHandler ClipboardChanged;
    }
}

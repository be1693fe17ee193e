using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;

internal sealed partial class FileSystemMonitor : IFileSystemMonitoringService
{
    void InvokeHandlersSafely<T>(EventHandler<T> invocationList, object sender, T e) where T : EventArgs
    {
        foreach (var target in invocationList.GetInvocationList())
        {
            try
            {
                // ReSharper disable once PossibleNullReferenceException
                ((EventHandler<T>)target).Invoke(sender, e);
            }
            catch (System.IO.PathTooLongException)
            {
                // Ignore exception silently.
            }
            catch (Exception ex)
            {
                // Write event processing errors to a trace listener.
                // Errors in event handling must not prevent other handlers from receiving events.
                Trace.WriteLine(ex);
            }
        }
    }
}

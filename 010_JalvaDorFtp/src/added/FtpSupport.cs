// Added: small helpers the FTP part calls and no file of the first commit holds: the thread-abort rethrow, the
// directory names the provider keeps out of its paths, and the project property that marks an FTP connection
// (the one IProjectExtensions.SetFtpProjectType writes and the legacy connection list migrates to).
using System;
using System.Threading;

internal static class ExceptionExtensions
{
    /// <summary>Rethrows a thread abort that another exception wraps, so that the abort goes on.</summary>
    public static void RethrowNestedThreadAbort(this Exception exception)
    {
        for (var e = exception.InnerException; e != null; e = e.InnerException)
            if (e is ThreadAbortException)
                Thread.CurrentThread.Abort();
    }
}

internal static class PathHelper
{
    public const string MountDirectoryName = "Mount";
    public const string StorageDirectoryName = "Storage";
    public const string AppDataCloudBrowseDirectoryName = "CloudBrowse";
}

internal static class CloudProperties
{
    public const string CloudProviderID = "JalvaDor.ProjectType";
}

internal static class Strings
{
    public const string FtpProviderID = "JalvaDor.Ftp.Project";
}

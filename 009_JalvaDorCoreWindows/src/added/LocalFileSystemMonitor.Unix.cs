// Added: the folders watched where the one "drive" is "/" (Linux, macOS under Mono): "/" cannot be watched with its
// subfolders (/proc, /sys refuse it), so the user's own folders are watched instead, the temporary folder first.
using System;
using System.Diagnostics;
using System.IO;

internal sealed partial class LocalFileSystemMonitor
{
  private void AddUnixFolderWatchers()
  {
    foreach (var folder in new[] { Path.GetTempPath(), Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) })
    {
      try
      {
        if (Directory.Exists(folder))
          AddWatchers(folder, folder);
      }
      catch (Exception ex) // a folder below that cannot be watched
      {
        Trace.WriteLine(ex);
      }
    }
  }
}

/*
 * Remembers a local file system provider and a virtual directory name, and when disposed asks the
 * provider to detach that directory. The constructor does not check either argument.
 */
using System;
using JalvaDor.Windows.Contracts.Files.FileSystem.Local;

/// <summary>
/// Detaches a virtual directory from the local file system provider when disposed.
/// </summary>
internal sealed class VirtualDirectoryScope :
    IDisposable
{
    #region construction

    public VirtualDirectoryScope ( IWindowsLocalFileSystemProvider provider, string directoryName )
    {
        SetProvider ( provider );
        SetDirectoryName ( directoryName );
    }
    #endregion
    #region properties

    public IWindowsLocalFileSystemProvider
        GetProvider ()
    {
        return Provider_;
    }

    private void
        SetProvider ( IWindowsLocalFileSystemProvider value )
    {
        Provider_ = value;
    }

    public string
        GetDirectoryName ()
    {
        return DirectoryName_;
    }

    private void
        SetDirectoryName ( string value )
    {
        DirectoryName_ = value;
    }
    #endregion

    #region IDisposable

    public void Dispose()
    {
        // Repeated Dispose calls do nothing, and the flag is set before detaching, so a detach
        // that throws is not retried.
        if ( DisposedFlag )
            return;
        DisposedFlag = true;

        // Detach virtual directory
        if ( GetProvider () != null &&
            !string.IsNullOrEmpty ( GetDirectoryName () ) )
        {
            GetProvider ().DetachVirtualDirectory ( GetDirectoryName () );
        }
    }
    #endregion
    #region fields

    private IWindowsLocalFileSystemProvider     Provider_;
    private string                              DirectoryName_;
    private bool                                DisposedFlag;

    #endregion
}

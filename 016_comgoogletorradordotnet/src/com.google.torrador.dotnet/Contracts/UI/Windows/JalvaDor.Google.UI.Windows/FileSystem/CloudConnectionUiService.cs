using System;
using System.ComponentModel.Composition;
using JalvaDor.Google.Contracts.UI;

/// <summary>
/// Supports cloud connection presentation.
/// </summary>
[Export(typeof(IGoogleCloudConnectionUIService))]
internal sealed class CloudConnectionUiService : 
    IGoogleCloudConnectionUIService
{
    /// <summary>
    /// Gets the connection image.
    /// </summary>
    /// <value>
    /// The connection image.
    /// </value>
    public object CloudExplorerConnectionImage
    {
        get
        {
            return ResourceImages.GetFileSystemBitmap();
        }
    }

    /// <summary>
    /// Gets the connection icon reference (URI-based).
    /// </summary>
    /// <value>
    /// The connection icon reference (URI-based).
    /// </value>
    public string CloudExplorerConnectionIconReference
    {
        get
        {
            // EscapedCodeBase is a file URI, and Uri.LocalPath turns it into a local path of the
            // assembly file with escapes undone. The looked-up string is appended directly, with
            // no separator added between them.
            return new Uri(typeof(CloudConnectionUiService).Assembly.EscapedCodeBase).LocalPath + StringTable.GetString(-2010399652);
        }
    }

    /// <summary>
    /// Gets the bucket image.
    /// </summary>
    /// <value>
    /// The bucket image.
    /// </value>
    public object CloudExplorerBlobStorageImage
    {
        get
        {
            return ResourceImages.GetBlobStorageBitmap();
        }
    }
}

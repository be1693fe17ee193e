// Replacement for Rebex (no registry serves it), written from JalvaDor's calls: the items of a directory listing.
using System;

namespace Rebex.IO
{
    public abstract class FileSystemItem
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public bool IsDirectory { get; set; }
        public long Length { get; set; }
        /// <summary>UTC.</summary>
        public DateTime? LastWriteTime { get; set; }
        /// <summary>UTC.</summary>
        public DateTime? CreationTime { get; set; }
    }
}

namespace Rebex.Net
{
    /// <summary>An FTP listing item; Permissions is the Unix mode, null when the server does not tell it.</summary>
    public sealed class FtpItem : Rebex.IO.FileSystemItem
    {
        public int? Permissions { get; set; }
    }

    /// <summary>An SFTP listing item; Permissions is the Unix mode.</summary>
    public sealed class SftpItem : Rebex.IO.FileSystemItem
    {
        public int Permissions { get; set; }
    }
}

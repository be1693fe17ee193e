using System;
using System.IO;

namespace JalvaDor.Windows.Contracts.Files.FileSystem.Local {
    /// <summary>
    /// Describes a file of a virtual directory medium (as given by a shell FILEDESCRIPTOR); unset values are null.
    /// </summary>
    public class FileDescriptor {
        public string Name { get; set; }

        public FileAttributes? Attributes { get; set; }

        public Guid? Clsid { get; set; }

        public DateTime? CreationTime { get; set; }

        public DateTime? LastAccessTime { get; set; }

        public DateTime? LastWriteTime { get; set; }

        public long? Size { get; set; }
    }
}

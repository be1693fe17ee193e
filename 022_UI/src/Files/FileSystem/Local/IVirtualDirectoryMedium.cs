/*
 * Contract for a file source addressed by index or by name, giving a count, an index lookup,
 * descriptors and data streams.
 */
using System;
using System.IO;

namespace JalvaDor.Windows.Contracts.Files.FileSystem.Local {
    public interface IVirtualDirectoryMedium {
        int GetFilesCount();
        int GetFileIndexByName(String name);
        FileDescriptor GetFileDescriptor(int index);
        FileDescriptor GetFileDescriptor(String name);
        Stream GetFileData(int index);
        Stream GetFileData(String name);
    }
}

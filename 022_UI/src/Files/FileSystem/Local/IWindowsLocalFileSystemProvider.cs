/*
 * Extends the local provider contract: attaching a medium yields a string id that detaching takes
 * back, returning a bool.
 */
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Windows.Contracts.Files.FileSystem.Local {
    public interface IWindowsLocalFileSystemProvider : ILocalFileSystemProvider, IFileSystemProvider {
        string AttachMediumToVirtualDirectory(IVirtualDirectoryMedium data);
        bool DetachVirtualDirectory(string directoryId);
    }
}

/*
 * Two view modes, and a contract exposing the current mode for reading and writing.
 */
namespace JalvaDor.Windows.Contracts.UI.Files {
    public enum FileSystemViewMode {
        Details,
        Thumbnails
    }

    public interface IWindowsFileSystemUI {
        FileSystemViewMode ViewMode { get; set; }
    }
}

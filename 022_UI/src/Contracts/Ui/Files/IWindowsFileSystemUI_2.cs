/*
 * Declares a file system UI whose view mode can be read and set to either details or thumbnails.
 */
namespace JalvaDor.Windows.Contracts.Ui.Files
{
    public enum FileSystemViewMode
    {
        Details,
        Thumbnails
    }
    
    public interface IWindowsFileSystemUI
    {
        FileSystemViewMode ViewMode { get; set; }
    }
}

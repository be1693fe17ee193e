/*
 * Factory with an integer Priority that creates a context menu provider for a given file system UI
 * through the Try pattern.
 */
using JalvaDor.Contracts.FileSystem.UI;

namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemContextMenuServiceProviderFactory
    {
        int Priority { get; }

        bool TryGetProvider(IFileSystemUI ui, out IFileSystemContextMenuServiceProvider provider);
    }
}

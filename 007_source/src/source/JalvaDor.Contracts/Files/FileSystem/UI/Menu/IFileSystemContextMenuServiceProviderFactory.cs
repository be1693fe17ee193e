/*
 * Tries to get a context menu provider for a UI and exposes an integer Priority.
 */
namespace JalvaDor.Contracts.Files.FileSystem.UI.Menu
{
    public interface IFileSystemContextMenuServiceProviderFactory
    {
        bool TryGetProvider(IFileSystemUI ui, out IFileSystemContextMenuServiceProvider provider);

		int Priority { get; }
	}
}

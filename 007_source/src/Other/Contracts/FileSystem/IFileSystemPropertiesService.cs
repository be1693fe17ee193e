/*
 * Opens a properties editor for nodes in a given storage, and can bring it to the front.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemPropertiesService
    {
        void ShowPropertiesEditorForNodes(string connectionString, string[] nodeIds, bool bringUiToFront);
    }
}

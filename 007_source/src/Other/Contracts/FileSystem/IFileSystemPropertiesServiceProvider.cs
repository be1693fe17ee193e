/*
 * Per-storage properties editor opener for node ids, taking no connection string.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemPropertiesServiceProvider
    {
        void ShowPropertiesEditorForNodes(string[] nodeIds, bool bringUiToFront);
    }
}

/*
 * Contract with an Initialize step and a call that opens the node with the given id through the
 * supplied provider.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileOpeningService
    {
        void Initialize();

        void OpenFile(IFileSystemProvider provider, string fileNodeId);
    }
}

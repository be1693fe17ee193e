/*
 * Per-storage contract that checks whether a storage supports public links and builds one for a
 * node.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFilePublicLinkProvider
    {
        bool CanGetPublicLink(string storageConnectionString);
        string GetPublicLink(string storageConnectionString, string fileNodeId);
    }
}

/*
 * Service form of the public link calls, keyed by storage connection string.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface IFilePublicLinkService
    {
        bool CanGetPublicLink(string storageConnectionString);
        string GetPublicLink(string storageConnectionString, string fileNodeId);
    }
}

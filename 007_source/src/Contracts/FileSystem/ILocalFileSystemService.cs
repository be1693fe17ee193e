/*
 * Contract that supplies the local file system provider and checks storage connection strings.
 */
namespace JalvaDor.Contracts.FileSystem
{
    public interface ILocalFileSystemService
    {
        ILocalFileSystemProvider GetProvider();
        bool IsStorageConnectionStringValid(string connnectionString);
    }
}

/*
 * Declares how to obtain an IAzureFileSystemProvider for a given connection string.
 */
namespace JalvaDor.Azure.Contracts.FileSystem
{
	public interface IAzureFileSystemService
    {
		IAzureFileSystemProvider GetProvider(string connectionString);
	}
}

// Missing from the first commit: the type of the Amazon tool window's deleted-objects view (the alternative data
// provider that AmazonProjectCloudProvider gives the S3 panel while "Show deleted objects" is on). The Amazon context
// menu factory (003 FileSystemContextMenuProviderFactory) tells that view by it; it is in the one Amazon contracts
// namespace that file names.
using JalvaDor.Contracts.Files.FileSystem.UI;

namespace JalvaDor.Amazon.Contracts.Connection
{
    public interface IAmazonFileSystemContainer : IFileSystemUIDataProvider
    {
    }
}

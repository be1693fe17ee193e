// Missing from the first commit: the base of the storages' property providers (IFileSystemPropertiesServiceProvider
// implementations in the Amazon, Azure, FTP and Google windows), written from its subclasses; it holds only what they call.
namespace JalvaDor.Windows.Contracts.Files.Properties
{
    public abstract class FileSystemPropertiesServiceProviderBase
    {
    }
}

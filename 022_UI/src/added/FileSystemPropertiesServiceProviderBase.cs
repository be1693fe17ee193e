// Missing from the first commit: the base the file-system property providers derive from (012 PropertiesServiceProvider,
// 016 PropertyLoader). Its callers use no member of it.
namespace JalvaDor.Windows.Contracts.Files.Properties
{
    public abstract class FileSystemPropertiesServiceProviderBase
    {
    }
}

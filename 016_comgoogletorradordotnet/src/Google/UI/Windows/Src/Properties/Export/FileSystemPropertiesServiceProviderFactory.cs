/*
 * Exported factory that gives the file-system properties UI a fresh PropertyLoader on each call,
 * but only for projects the connection service accepts. The loader's imports are filled before its
 * project is set, and fullPath is not used.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.Connection;
using System.ComponentModel.Composition;

[Export(typeof(IFileSystemPropertiesServiceProviderFactory))]
internal sealed class FileSystemPropertiesServiceProviderFactory : IFileSystemPropertiesServiceProviderFactory
{
    [Import]
    private IComponentCompositionService componentCompositionService;

    [Import]
    private IGoogleConnectionService connectionService;

    public FileSystemPropertiesServiceProviderFactory()
    {
    }

    public bool TryGetProvider(IProject project, string fullPath, out IFileSystemPropertiesServiceProvider fileSystemPropertiesServiceProvider)
    {
        if (!connectionService.IsProjectValid(project))
        {
            fileSystemPropertiesServiceProvider = null;
            return false;
        }

        PropertyLoader propertyLoader = new PropertyLoader();

        // The loader is created with new, so its imports are filled here rather than by the
        // container.
        componentCompositionService.SatisfyImportsOnce(propertyLoader);

        propertyLoader.SetProject(project);

        fileSystemPropertiesServiceProvider = propertyLoader;

        return true;
    }
}

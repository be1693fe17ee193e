/*
 * Supplies a file system UI support provider for projects the Amazon connection service accepts,
 * and returns false with a null provider for others. Each accepted call builds a fresh
 * FileSystemUISupport, and no instance is kept between calls. The project itself is not passed to
 * the new object.
 */
using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Support;
using JalvaDor.Contracts.Projects;


/// <summary>
/// An implementation of the <see cref="IFileSystemUISupportProviderFactory"/> interface 
/// for Amazon specific services.
/// </summary>
[Export(typeof(IFileSystemUISupportProviderFactory))]
internal sealed class FileSystemSupportProviderFactory : IFileSystemUISupportProviderFactory
{
    #region Fields

    [Import]
    private IComponentCompositionService _componentCompositionService = null;

    [Import]
    private IAmazonConnectionService _cloudConnectionService = null;

    #endregion

    #region IFileSystemUISupportProviderFactory Members

    public bool TryGetProvider(IProject project, out IFileSystemUISupportProvider fileSystemUISupportProvider)
    {
        if (!_cloudConnectionService.IsProjectValid(project))
        {
            fileSystemUISupportProvider = null;
            return false;
        }

        fileSystemUISupportProvider = new FileSystemUISupport();
        // The object is created with new rather than by the container, so its imports must be
        // filled here before it is used.
        _componentCompositionService.SatisfyImportsOnce(fileSystemUISupportProvider);
        return true;
    }

    #endregion
}

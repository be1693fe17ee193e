/*
 * Hands out a properties service provider for projects the Amazon connection service accepts, and
 * declines for any other project. Each successful call builds a new
 * AmazonFilePropertiesServiceProvider, fills its imports and then binds it to the project.
 */
using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Projects;


/// <summary>
/// An implementation of the <see cref="IFileSystemPropertiesServiceProviderFactory"/> interface 
/// for Amazon specific services.
/// </summary>
[Export(typeof(IFileSystemPropertiesServiceProviderFactory))]
internal sealed class FileSystemPropertiesProviderFactory : IFileSystemPropertiesServiceProviderFactory
{
    #region Fields

    [Import]
    private IComponentCompositionService _compositionService = null;

    [Import]
    private IAmazonConnectionService _cloudConnectionService = null;

    #endregion

    #region IFileSystemPropertiesServiceProviderFactory Members

    /// <summary>
    /// The serviceName argument is not read, so the decision rests on the project alone.
    /// </summary>
    public bool TryGetProvider(IProject project, string serviceName, out IFileSystemPropertiesServiceProvider propertiesServiceProvider)
    {
        if (!_cloudConnectionService.IsProjectValid(project))
        {
            // The out parameter must be assigned on every path, so a refusal sets it to null.
            propertiesServiceProvider = null;
            return false;
        }

        var result = new AmazonFilePropertiesServiceProvider();
        _compositionService.SatisfyImportsOnce(result);
        result.Project = project;

        propertiesServiceProvider = result;
        return true;
    }

    #endregion

}

using JalvaDor.Contracts.PropertiesEditor;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.FileSystem.UI.Properties
{
    /// <summary>
    /// The file system properties service provider interface.
    /// </summary>
    public interface IFileSystemPropertiesServiceProvider
    {
        /// <summary>
        /// Loads the properties for nodes.
        /// </summary>
        /// <param name="nodeIDs">The node ids to load properties for.</param>
        /// <param name="sourceID">The source id; it can be used to filter the properties to be edited.</param>
        /// <returns>The loading result.</returns>
        Task<PropertiesEditorLoadingResult> LoadProperties(string[] nodeIDs, string sourceID);
    }
}

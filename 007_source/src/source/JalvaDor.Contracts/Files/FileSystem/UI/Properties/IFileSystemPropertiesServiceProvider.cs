/*
 * Loads property editor data for node IDs asynchronously, tagged with a source ID and cancellable
 * through the token.
 */
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.PropertyEditor;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties
{
    public interface IFileSystemPropertiesServiceProvider
    {
		Task<PropertyEditorLoadingResult> LoadPropertiesAsync(string[] nodeIDs, string sourceID, CancellationToken cancellationToken);
	}
}

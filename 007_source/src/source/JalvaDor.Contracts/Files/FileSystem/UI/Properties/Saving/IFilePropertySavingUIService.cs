/*
 * Shows the UI for saving property changes.
 */
namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving
{
    public interface IFilePropertySavingUIService
	{
		void ShowSavingChangesUI(FilePropertySavingChangesParameters parameters);
	}
}

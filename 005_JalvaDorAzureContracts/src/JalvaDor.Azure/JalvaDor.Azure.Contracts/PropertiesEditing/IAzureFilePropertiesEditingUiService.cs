/*
 * Declares showing a user interface that saves file property changes from the given parameters.
 */
using JalvaDor.Azure.Contracts.PropertiesEditing;
namespace JalvaDor.Azure.Contracts.PropertiesEditing
{
    public interface IAzureFilePropertiesEditingUiService
    {
        void ShowSavingChangesUi(AzureFilePropertiesSavingChangesParameters parameters);
    }
}

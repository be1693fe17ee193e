/*
 * Declares showing the save-changes UI; it returns a bool.
 */
namespace JalvaDor.Amazon.Contracts.PropertiesEditing
{
    public interface IAmazonFilePropertiesEditingUiService
    {
        bool ShowSavingChangesUi(AmazonFilePropertiesSavingChangesParameters parameters);
    }
}

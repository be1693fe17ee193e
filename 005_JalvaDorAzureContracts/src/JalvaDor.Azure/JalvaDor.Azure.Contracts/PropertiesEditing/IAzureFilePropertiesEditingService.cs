/*
 * Declares the operation that applies a batch of file property changes.
 */
using JalvaDor.Azure.Contracts.PropertiesEditing;
namespace JalvaDor.Azure.Contracts.PropertiesEditing
{
    public interface IAzureFilePropertiesEditingService
    {
        void SaveChanges(AzureFilePropertiesSavingChangesParameters parameters);
    }
}

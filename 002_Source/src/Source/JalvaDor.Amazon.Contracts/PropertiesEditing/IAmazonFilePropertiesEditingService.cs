/*
 * Declares applying the given property changes in one call.
 */
namespace JalvaDor.Amazon.Contracts.PropertiesEditing
{
    public interface IAmazonFilePropertiesEditingService
    {
        void SaveChanges(AmazonFilePropertiesSavingChangesParameters parameters);
    }
}

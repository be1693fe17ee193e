/*
 * Declares a single operation that saves a batch of file property edits.
 */
namespace JalvaDor.Ftp.Contracts.PropertiesEditing
{
    public interface IFtpFilePropertiesEditingService
    {
        void SaveChanges(FtpFilePropertiesSavingChangesParameters parameters);
    }
}

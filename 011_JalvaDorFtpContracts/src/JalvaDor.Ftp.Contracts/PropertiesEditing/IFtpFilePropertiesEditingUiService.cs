/*
 * Declares a single operation that shows the interface for saving property edits.
 */
namespace JalvaDor.Ftp.Contracts.PropertiesEditing
{
    public interface IFtpFilePropertiesEditingUiService
    {
        void ShowSavingChangesUi(FtpFilePropertiesSavingChangesParameters parameters);
    }
}

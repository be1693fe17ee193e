/*
 * Lists the kinds of property change; IncludedInProcessing is the only one.
 */
namespace JalvaDor.Ftp.Contracts.PropertiesEditing
{
    public enum FtpFilePropertiesChangeType
    {
        IncludedInProcessing,
    }
}

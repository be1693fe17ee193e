/*
 * Holds one property edit: the target file node ID, the kind of change and an untyped new value.
 */
namespace JalvaDor.Ftp.Contracts.PropertiesEditing
{
    public class FtpFilePropertiesChangeInfo
    {
        private string fileNodeID = null;
        public string FileNodeID
        {
            get { return fileNodeID; }
            set { fileNodeID = value; }
        }

        /// <summary>
        /// When unset, this defaults to IncludedInProcessing, the enum's only member.
        /// </summary>
        public FtpFilePropertiesChangeType ChangeType;

        private object newValue = null;
        public object NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }
    }
}

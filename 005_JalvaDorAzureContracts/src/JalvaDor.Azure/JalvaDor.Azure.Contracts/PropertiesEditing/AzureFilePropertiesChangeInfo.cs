/*
 * Describes one property change on a file node: the node identifier, the kind of change, and the
 * value to apply.
 */
using JalvaDor.Azure.Contracts.PropertiesEditing;
namespace JalvaDor.Azure.Contracts.PropertiesEditing
{
    public enum AzureFilePropertiesChangeType
    {
        ContentType,
        ContainerPublicAccess
    }
    public class AzureFilePropertiesChangeInfo
    {
        string _fileNodeId;
        public string FileNodeId
        {
            get { return _fileNodeId; }
            set { _fileNodeId = value; }
        }

        public AzureFilePropertiesChangeType ChangeType;
        /// <summary>
        /// Typed as object so that one field can hold a value for either kind of change, such as a
        /// content type or a container access setting.
        /// </summary>
        object _newValue;
        public object NewValue
        {
            get { return _newValue; }
            set { _newValue = value; }
        }
    }
}

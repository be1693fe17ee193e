/*
 * Describes one pending property change for one file node: which property and its new value.
 */
namespace JalvaDor.Amazon.Contracts.PropertiesEditing
{
    public class AmazonFilePropertiesChangeInfo
    {
        public AmazonFilePropertiesChangeType ChangeType;
        private string _fileNodeId;
        private object _newValue;

        public string FileNodeId { get { return _fileNodeId; } set { _fileNodeId = value; } }
        /// <summary>
        /// NewValue is typed object, so a consumer must cast it.
        /// </summary>
        public object NewValue { get { return _newValue; } set { _newValue = value; } }
    }
}

/*
 * Carries the input to a save-changes operation: the connection string, the list of changes, and a
 * callback for progress reports.
 */
using System;

namespace JalvaDor.Amazon.Contracts.PropertiesEditing
{
    public class AmazonFilePropertiesSavingChangesParameters
    {
        private string _storageConnectionString;
        private AmazonFilePropertiesChangeInfo[] _changeInfos;
        private Action<AmazonFilePropertiesSavingChangesProgressInfo> _progressDelegate;

        public string StorageConnectionString { get { return _storageConnectionString; } set { _storageConnectionString = value; } }

        public AmazonFilePropertiesChangeInfo[] ChangeInfos { get { return _changeInfos; } set { _changeInfos = value; } }
        /// <summary>
        /// Nothing here sets this delegate, so it stays null unless a caller assigns one.
        /// </summary>
        public Action<AmazonFilePropertiesSavingChangesProgressInfo> ProgressDelegate { get { return _progressDelegate; } set { _progressDelegate = value; } }
    }
}

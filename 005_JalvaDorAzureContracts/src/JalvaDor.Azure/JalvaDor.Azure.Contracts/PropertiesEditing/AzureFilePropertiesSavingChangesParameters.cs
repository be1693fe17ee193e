/*
 * Bundles the input for saving file property changes: the storage connection string, the array of
 * change descriptions, and a progress callback.
 */
using System;
using JalvaDor.Azure.Contracts.PropertiesEditing;
namespace JalvaDor.Azure.Contracts.PropertiesEditing
{
	public class AzureFilePropertiesSavingChangesParameters
	{
		string _storageConnectionString;

		public string StorageConnectionString {
			get {
				return _storageConnectionString;
			}
			set {
				_storageConnectionString = value;
			}
		}

		/// <summary>
		/// Holds null until assigned, because no empty array is created here.
		/// </summary>
		AzureFilePropertiesChangeInfo[] _changeInfos;
		public AzureFilePropertiesChangeInfo[] ChangeInfos
		{
			get { return _changeInfos; }
			set { _changeInfos = value; }
		}

		/// <summary>
		/// Receives progress snapshots while changes are saved, and holds null unless a caller sets
		/// it.
		/// </summary>
		Action<AzureFilePropertiesSavingChangesProgressInfo> _progressDelegate;
		public Action<AzureFilePropertiesSavingChangesProgressInfo> ProgressDelegate
		{
			get { return _progressDelegate; }
			set { _progressDelegate = value; }
		}
	}
}

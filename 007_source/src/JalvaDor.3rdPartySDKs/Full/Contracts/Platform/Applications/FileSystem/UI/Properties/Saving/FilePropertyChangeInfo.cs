/*
 * Records one change to a file node: its ID, a change type held in a public field rather than a
 * property, and an untyped new value.
 */
namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving
{
	public class FilePropertyChangeInfo
	{
		private string _fileNodeID;
		public string ChangeType;
		private object _newValue;
		public FilePropertyChangeInfo()
		{
		}
		public string FileNodeID
		{
			get { return _fileNodeID; }
			set { _fileNodeID = value; }
		}
		public object NewValue
		{
			get { return _newValue; }
			set { _newValue = value; }
		}
	}
}

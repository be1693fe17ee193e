/*
 * Holds a session ID, a title and a type title as three plain settable strings with no validation,
 * and each stays null until a caller assigns it.
 */
namespace JalvaDor.Contracts.PropertyEditor
{
	public class PropertyEditorLoadingParameters
	{
		private string _sessionID;
		private string _title;
		private string _typeTitle;
		public PropertyEditorLoadingParameters()
		{
		}
		public string SessionID
		{
			get { return _sessionID; }
			set { _sessionID = value; }
		}
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}
		public string TypeTitle
		{
			get { return _typeTitle; }
			set { _typeTitle = value; }
		}
	}
}

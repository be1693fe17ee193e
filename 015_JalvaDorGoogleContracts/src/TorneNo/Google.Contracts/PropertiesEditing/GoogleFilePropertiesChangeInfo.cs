namespace JalvaDor.Google.Contracts.PropertiesEditing 
{
	/// <summary>
	/// Specifies information about a change to perform on a file.
	/// </summary>
	public class GoogleFilePropertiesChangeInfo
	{
		private string fileNodeID;
		private object newValue;
		
		/// <summary>
		/// Gets or sets the change type.
		/// </summary>
		public GoogleFilePropertiesChangeType ChangeType;

		/// <summary>
		/// Gets or sets the value of the property that will 
		/// replace the current one.
		/// </summary>
		public object NewValue
		{
			get { return newValue; }
			set { newValue = value; }
		}

		/// <summary>
		/// Gets or sets the ID of the node that represents the file to 
		/// which the change relates.
		/// </summary>
		public string FileNodeID
		{
			get { return fileNodeID; }
			set { fileNodeID = value; }
		}

	}
}

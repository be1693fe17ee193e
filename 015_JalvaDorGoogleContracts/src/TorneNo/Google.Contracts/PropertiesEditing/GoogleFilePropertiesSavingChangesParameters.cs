namespace JalvaDor.Google.Contracts.PropertiesEditing 
{
	using JalvaDor.Contracts.Projects;
	using System;
	
	/// <summary>
	/// Specifies parameters used when saving changes made to file properties.
	/// </summary>
	public class GoogleFilePropertiesSavingChangesParameters
	{
		private GoogleFilePropertiesChangeInfo[] changeInfos;
		private IProject project;
		private Action<Boolean, Exception> savingStoppedCallback;
		private Action<GoogleFilePropertiesSavingChangesProgressInfo> progressDelegate;

		/// <summary>
		/// Gets or sets the callback to be invoked when 
		/// reporting progress when saving properties.
		/// </summary>
		public Action<GoogleFilePropertiesSavingChangesProgressInfo> ProgressDelegate
		{
			get { return progressDelegate; }
			set { progressDelegate = value; }
		}

		/// <summary>
		/// Gets or sets the callback to be invoked when the saving process 
		/// ends.
		/// </summary>
		public Action<Boolean, Exception> SavingStoppedCallback
		{
			get { return savingStoppedCallback; }
			set { savingStoppedCallback = value; }
		}

		/// <summary>
		/// Gets or sets the project that contains the file to 
		/// which the changes relate.
		/// </summary>
		public IProject Project
		{
			get { return project; }
			set { project = value; }
		}

		/// <summary>
		/// Gets or sets an array of <see cref="GoogleFilePropertiesChangeInfo"/>
		/// objects that specify changes to save.
		/// </summary>
		public GoogleFilePropertiesChangeInfo[] ChangeInfos
		{
			get { return changeInfos; }
			set { changeInfos = value; }
		}
	}
}

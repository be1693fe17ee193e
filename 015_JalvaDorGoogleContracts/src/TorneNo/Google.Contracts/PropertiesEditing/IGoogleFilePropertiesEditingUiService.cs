namespace JalvaDor.Google.Contracts.PropertiesEditing 
{
	
	/// <summary>
	/// Provides methods to obtain UI for saving changes made to file properties.
	/// </summary>
	public interface IGoogleFilePropertiesEditingUiService
	{
		/// <summary>
		/// Shows UI to save the changes made to file properties.
		/// </summary>
		/// <param name="parameters">Specifies the parameters to use to perform the save and control the UI.</param>
		/// <remarks>
		/// This method is done modelessly.
		/// </remarks>
		void ShowSavingChangesUi( GoogleFilePropertiesSavingChangesParameters parameters );
	}
}

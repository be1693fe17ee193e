namespace JalvaDor.Google.Contracts.PropertiesEditing 
{
	
    /// <summary>
	/// Provides a method to save changes made to file properties.
	/// </summary>
	public interface IGoogleFilePropertiesEditingService
	{
		/// <summary>
		/// Saves changes made to file properties.
		/// </summary>
		/// <remarks>
		/// This method is done asynchronously.
		/// </remarks>
		/// <param name="parameters">The parameters to use to save the changes.</param>
		void SaveChanges( GoogleFilePropertiesSavingChangesParameters parameters );
	}
}

namespace JalvaDor.Google.Contracts.PropertiesEditing 
{
	/// <summary>
	/// Enumerates the different types of changes that can be made to file properties.
	/// </summary>
	public enum GoogleFilePropertiesChangeType
	{
		ContentType,
		Permissions,
		DefaultPermissions,
		Cors,
		CacheControl
	}
}

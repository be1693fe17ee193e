namespace JalvaDor.Google.Contracts.FileSystem 
{
	/// <summary>
	/// Represents a storage class used in the TorneNo.
	/// </summary>
	public enum GoogleStorageClass
	{
		Standard,
		DurableReducedAvailability
	}
}

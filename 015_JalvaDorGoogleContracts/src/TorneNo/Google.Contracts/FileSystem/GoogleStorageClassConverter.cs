namespace JalvaDor.Google.Contracts.FileSystem 
{
	using JalvaDor.Google.Client.Storage.Data;
	using JalvaDor.Google.Contracts.FileSystem.StorageClass;
	using System;
	
	/// <summary>
	/// Provides conversion between the Google SDK storage class and the
	/// TorneNo <see cref="GoogleStorageClass"/> values.
	/// </summary>
	public static class GoogleStorageClassConverter
	{
		/// <summary>
		/// Converts a Google SDK storage class value to a TorneNo storage class value.
		/// </summary>
		/// <param name="value">The Google SDK storage class value to convert.</param>
		/// <returns>The TorneNo storage class value.</returns>
		public static GoogleStorageClass FromSdkValue(global::JalvaDor.Google.Client.Storage.Data.StorageClass value)
		{
			switch (value)
			{
				case global::JalvaDor.Google.Client.Storage.Data.StorageClass.Standard:
					return GoogleStorageClass.Standard;
					
				case global::JalvaDor.Google.Client.Storage.Data.StorageClass.DurableReducedAvailability:
					return GoogleStorageClass.DurableReducedAvailability;
					
				default:
					throw new InvalidOperationException("The Google SDK storage class value '" + value +
						"' is not supported by TorneNo.");
			}
		}
		
		/// <summary>
		/// Converts a TorneNo storage class value to a Google SDK storage class value.
		/// </summary>
		/// <param name="value">The TorneNo storage class value to convert.</param>
		/// <returns>The Google SDK storage class value.</returns>
		public static global::JalvaDor.Google.Client.Storage.Data.StorageClass ToSdkValue(GoogleStorageClass value)
		{
			switch (value)
			{
				case GoogleStorageClass.Standard:
					return global::JalvaDor.Google.Client.Storage.Data.StorageClass.Standard;
					
				case GoogleStorageClass.DurableReducedAvailability:
					return global::JalvaDor.Google.Client.Storage.Data.StorageClass.DurableReducedAvailability;
					
				default:
					throw new InvalidOperationException("The TorneNo storage class value '" + value + 
						"' is not supported by the Google SDK.");
			}
		}
	}
}

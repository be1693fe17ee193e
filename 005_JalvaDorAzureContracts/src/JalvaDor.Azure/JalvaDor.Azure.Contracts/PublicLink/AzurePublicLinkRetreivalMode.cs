namespace JalvaDor.Azure.Contracts.PublicLink
{
	public enum AzurePublicLinkRetreivalMode
	{
		Auto,
		/// <summary>
		/// The storage container that contains the blob is public, so it is accessible for anonymous access.
		/// </summary>
		PublicContainer,

		/// <summary>
		/// Public link is retrieved via making file public utilizing shared access signature (SAS).
		/// </summary>
		SharedAccessSignature
	}
}

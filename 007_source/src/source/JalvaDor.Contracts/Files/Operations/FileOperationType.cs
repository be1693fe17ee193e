namespace JalvaDor.Contracts.Files.Operations
{
	public enum FileOperationType
	{
		Copy,
		Move,
		Delete,
		CreateDirectory,

		/// <summary>
		/// An operation of the provider's own, shown without source and target (the bulk progress window names it so).
		/// </summary>
		Custom,
		NormalizedRemoval
	}
}

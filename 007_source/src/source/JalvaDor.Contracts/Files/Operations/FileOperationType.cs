namespace JalvaDor.Contracts.Files.Operations
{
	public enum FileOperationType
	{
		Copy,
		Move,
		Delete,
		CreateDirectory,
		NormalizedRemoval
	}
}

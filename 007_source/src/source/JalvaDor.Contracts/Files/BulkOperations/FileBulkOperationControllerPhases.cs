namespace JalvaDor.Contracts.Files.BulkOperations
{
	public enum FileBulkOperationControllerPhases
	{
		NotStarted,
		Preparation,

		/// <summary>
		/// Processing of files.
		/// </summary>
		Operation
	}
}

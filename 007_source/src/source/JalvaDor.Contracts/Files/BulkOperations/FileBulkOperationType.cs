namespace JalvaDor.Contracts.Files.BulkOperations
{
    public enum FileBulkOperationType
    {
		Copy,
		Move,
		Rename,
		Delete,
		CreateDirectory,

		/// <summary>
		/// A synchronization (the bulk progress window names it so).
		/// </summary>
		Sync
    }
}

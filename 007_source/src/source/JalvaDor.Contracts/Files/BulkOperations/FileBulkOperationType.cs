namespace JalvaDor.Contracts.Files.BulkOperations
{
    public enum FileBulkOperationType
    {
		Copy,
		Move,
		Rename,
		Delete,
		CreateDirectory
    }
}

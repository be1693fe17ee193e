/*
 * Selects copy, move, or the combined copy-or-move mode.
 */
namespace JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove
{
	public enum UniformBulkOperationType
	{
		Copy,
		Move,
		CopyOrMove
	}
}

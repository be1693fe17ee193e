/*
 * Tells why a bulk operation stopped: completed, cancelled or error.
 */
namespace JalvaDor.Contracts.Files.BulkOperations
{
	public enum FileBulkOperationStopReason
	{
		Completed,
		Cancelled,
		Error
	}
}

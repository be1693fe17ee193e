/*
 * Tells why a bulk operation controller stopped: completed, canceled or error.
 */
namespace JalvaDor.Contracts.Files.BulkOperations
{
	public enum FileBulkOperationControllerStopReason
	{
		Completed,
		Canceled,
		Error
	}
}

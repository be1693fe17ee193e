/*
 * Outcome of a file operation: success, failure or cancel.
 */
namespace JalvaDor.Contracts.Files.Operations
{
	public enum FileOperationStopReason
	{
		Success,
		Failure,
		Cancel
	}
}

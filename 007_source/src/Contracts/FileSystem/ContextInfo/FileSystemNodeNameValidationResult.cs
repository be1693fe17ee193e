/*
 * Outcome of a node name check: whether it passed, plus an accompanying message.
 */
namespace JalvaDor.Contracts.FileSystem.ContextInfo
{
	public class FileSystemNodeNameValidationResult
	{
		public bool IsValid { get; set; }
		public string Message { get; set; }
	}
}

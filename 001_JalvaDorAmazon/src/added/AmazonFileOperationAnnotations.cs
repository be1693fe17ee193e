// Missing from the first commit: the annotation keys the Amazon copy agent reads (their literals came out garbled
// from the decompiler). FileSize is the key under which JalvaDor.Core's bulk operations give a file's size.
internal static class AmazonFileOperationAnnotations
{
	/// <summary>Copy every version of the object, oldest first (a flag).</summary>
	public const string CopyAllVersions = "Amazon.CopyAllVersions";

	/// <summary>The size of the source file, when the planner knows it.</summary>
	public const string FileSize = "FileSize";
}

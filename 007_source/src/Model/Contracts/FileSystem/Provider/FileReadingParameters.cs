/*
 * Describes a file read: which node, an optional expected length, and annotations that start out
 * non-null but can be replaced.
 */
namespace JalvaDor.Contracts.FileSystem.Provider
{
	public class FileReadingParameters
	{
		public FileReadingParameters()
		{
			this.Annotations = new Annotations();
		}

		public string FileNodeID { get; set; }
		public long? LengthHint { get; set; }
		public Annotations Annotations { get; set; }
	}
}

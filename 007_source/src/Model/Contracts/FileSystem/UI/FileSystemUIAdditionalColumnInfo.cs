/*
 * Describes an extra UI column: its name, the annotation key for its data, and its priority.
 */
namespace JalvaDor.Contracts.FileSystem.UI
{
	public class FileSystemUIAdditionalColumnInfo
	{
		public string Name { get; set; }
		public string DataAnnotationKey { get; set; }
		public int Priority { get; set; }
	}
}

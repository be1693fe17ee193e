/*
 * Derives a content type string from a file name alone.
 */
namespace JalvaDor.Contracts.Files.ContentType
{
    public interface IFileContentTypeDetectionService
    {
		string DetectContentType(string fileName);
	}
}

/*
 * Returns a content type string for a file name.
 */
namespace JalvaDor.Contracts.Files
{
    public interface IFileContentTypeDetectionService
    {
        string DetectContentType(string fileName);
    }
}

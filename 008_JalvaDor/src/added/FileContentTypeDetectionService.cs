// Added: the content type of a file from its name (the service has no implementation in the first commit; the
// upload agents import it). The framework's MIME map does the work.
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.ContentType;

[Export(typeof(IFileContentTypeDetectionService))]
internal sealed class FileContentTypeDetectionService : IFileContentTypeDetectionService
{
    public string DetectContentType(string fileName) => System.Web.MimeMapping.GetMimeMapping(fileName ?? string.Empty);
}

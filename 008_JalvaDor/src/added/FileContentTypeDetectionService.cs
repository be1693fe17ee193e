// Missing from the first commit: the content type of a file by its name, which the uploads (Azure, Google) set on
// what they write. The framework's own MIME map answers (application/octet-stream for what it does not know).
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.ContentType;

namespace Services
{
    [Export(typeof(IFileContentTypeDetectionService))]
    sealed class FileContentTypeDetectionService : IFileContentTypeDetectionService
    {
        public string DetectContentType(string fileName) => System.Web.MimeMapping.GetMimeMapping(fileName ?? string.Empty);
    }
}

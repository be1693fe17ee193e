// Missing from the first commit: IFileSystemProviderHelperService, imported by the storage property providers (Amazon 003,
// Azure 006, Google 016) and exported by none. It gives the descriptions they show under the common object properties.
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem;

namespace Services
{
    [Export(typeof(IFileSystemProviderHelperService))]
    internal sealed class FileSystemProviderHelperService : IFileSystemProviderHelperService
    {
        public string GetContentTypePropertyDescription()
        {
            return "The MIME type of the content (the Content-Type header sent with it), e.g. text/plain or image/png. Browsers use it to decide how to show the file.";
        }

        public string GetETagPropertyDescription()
        {
            return "The entity tag: the identifier the storage gives this version of the content. It changes each time the content changes.";
        }

        public string GetCorsPropertyDescription()
        {
            return "Cross-Origin Resource Sharing (CORS) rules: which other web origins may access the content from a browser, with which methods and headers.";
        }

        public string GetCacheControlPropertyDescription()
        {
            return "The Cache-Control header sent with the content, e.g. max-age=3600 or no-cache. It tells browsers and proxies whether and how long they may cache it.";
        }
    }
}

/*
 * Supplies description strings for the content type, ETag, CORS and cache control properties.
 */
namespace JalvaDor.Contracts.Files.FileSystem
{
    public interface IFileSystemProviderHelperService
    {
		string GetContentTypePropertyDescription();
		string GetETagPropertyDescription();
		string GetCorsPropertyDescription();
		string GetCacheControlPropertyDescription();
	}
}

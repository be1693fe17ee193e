/*
 * Reads and writes a bucket's CORS configuration through a Google file-system provider. Both calls
 * take the provider and a bucket ID, so a caller needs a provider first, such as one from
 * IGoogleFileSystemService.GetProvider.
 */
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Google.Contracts.FileSystem;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Google.Contracts.Cors
{
  public interface IGoogleCorsService
  {
    Task<CorsConfiguration> GetCorsAsync(IGoogleFileSystemProvider provider, string bucketId, CancellationToken cancellationToken = default(CancellationToken));

    Task SetCorsAsync(IGoogleFileSystemProvider provider, string bucketId, CorsConfiguration cors, CancellationToken cancellationToken = default(CancellationToken));
  }
}

/*
 * Extends the file-system provider with Google Storage operations keyed by node ID. These include
 * classifying an ID as object, directory or bucket, normalizing it, and finding its URI and parent
 * bucket. The provider also returns object, directory or bucket references, plus an asynchronous
 * object lookup from the server. AquireClient and RevokeClient form a pair of calls that hand out
 * and take back a GoogleStorageClient.
 */
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Data;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Google.Contracts.FileSystem
{
  public interface IGoogleFileSystemProvider : IFileSystemProvider
  {
    bool IsObjectID(string nodeID);

    bool IsDirectoryID(string nodeID);

    bool IsBucketID(string nodeID);

    string GetNodeUriByID(string nodeID);

    GoogleStorageClient AquireClient();

    void RevokeClient(GoogleStorageClient client);

    CloudObject GetObjectReference(string nodeID);

    CloudDirectory GetDirectoryReference(string nodeID);

    CloudBucket GetBucketReference(string nodeID);

    Task<CloudObject> GetObjectReferenceFromServerAsync(string nodeID, CancellationToken cancellationToken = default(CancellationToken));

    string NormalizeID(string nodeID);

    string GetParentBucketID(string id);

    /// <summary>
    /// Takes two separate flag sets, the generic FileSystemNodeProperties and
    /// GoogleFileSystemNodeProperties, for the properties the returned node must have.
    /// </summary>
    IGoogleFileSystemNode GetNodeByID(string id, FileSystemNodeProperties requiredProperties, GoogleFileSystemNodeProperties requiredGoogleProperties);
  }
}

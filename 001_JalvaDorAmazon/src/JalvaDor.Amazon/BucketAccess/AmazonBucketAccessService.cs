/*
 * Reports or sets whether an S3 bucket is public by comparing or writing its bucket policy. Both
 * methods get the project's provider from the file-system service that MEF imports. The getter
 * returns Public only when the bucket's policy equals one expected string built from the bucket
 * name. The setter writes that same string for Public and deletes the policy for Private.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.BucketAccess;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

[Export(typeof(IAmazonBucketAccessService))]
internal sealed class AmazonBucketAccessService : IAmazonBucketAccessService
{
  [Import]
  private IAmazonFileSystemService fileSystemService;

  public async Task<AmazonPublicBucketAccessLevel> GetBucketAccessLevelAsync( IProject project, IAmazonFileSystemNode node,
    bool skipNodeLookup, CancellationToken cancellationToken = default( CancellationToken ) )
  {
    // With skipNodeLookup true, the policy already on the passed node is used as it is, with no
    // provider call.
    var bucketPolicy = node.BucketPolicy;

    var provider = this.fileSystemService.GetProvider( project );
    if( !skipNodeLookup )
    {
      // Otherwise the node is fetched again, asking only for the BucketPolicy property, so the
      // current stored value replaces the passed one.
      var state = await provider.GetNodeByIDAsync( node.ID, FileSystemNodeProperties.None, AmazonFileSystemNodeProperties.BucketPolicy,
        cancellationToken ).ConfigureAwait( false );
      bucketPolicy = state.BucketPolicy;
    }

    // A bucket with no policy counts as private.
    if( bucketPolicy == null )
    {
      return AmazonPublicBucketAccessLevel.Private;
    }

    // The name comes from a synchronous lookup by ID, not from the passed node.
    var bucketName = provider.GetNodeByID( node.ID, FileSystemNodeProperties.Name ).Name;
    // The expected value is the string from nr.cfl() with each occurrence of the looked-up key
    // replaced by the bucket name, built the same way as the policy SetBucketAccessLevelAsync
    // writes.
    var expectedPolicy = nr.cfl().Replace( AnnotationKeyLookup.bgn( -206515805 ), bucketName );
    // Any policy that differs from it at all yields Private.
    if( bucketPolicy.Equals( expectedPolicy ) )
    {
      return AmazonPublicBucketAccessLevel.Public;
    }

    return AmazonPublicBucketAccessLevel.Private;
  }

  public async Task SetBucketAccessLevelAsync( IProject project, string bucketName, AmazonPublicBucketAccessLevel accessLevel, CancellationToken cancellationToken = default( CancellationToken ) )
  {
    var provider = fileSystemService.GetProvider( project );
    var objectActionName = provider.GetObjectName( bucketName );
    // Only names that resolve to a bucket go on; anything else throws before a client is acquired.
    if( objectActionName.Type != AmazonFileSystemObjectType.Bucket )
    {
      throw new Exception();
    }

    var client = provider.AquireClient();
    try
    {
      if( accessLevel == AmazonPublicBucketAccessLevel.Public )
      {
        var putBucketPolicyRequest = new PutBucketPolicyRequest
        {
            BucketName = objectActionName.BucketName,
            Policy = nr.cfl().Replace( AnnotationKeyLookup.bgn( -206515805 ), objectActionName.BucketName )
        };
        await client.PutBucketPolicyAsync( putBucketPolicyRequest, cancellationToken ).ConfigureAwait( false );
      }
      else
      {
        var bucketPolicyRequest = new DeleteBucketPolicyRequest { BucketName = objectActionName.BucketName };
        await client.DeleteBucketPolicyAsync( bucketPolicyRequest, cancellationToken ).ConfigureAwait( false );
      }
    }
    finally
    {
      // The client goes back to the provider even when the request fails or is cancelled.
      provider.RevokeClient( client );
    }
  }
}

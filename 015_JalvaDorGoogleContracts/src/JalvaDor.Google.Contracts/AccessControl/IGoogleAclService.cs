/*
 * Declares ACL operations for a project's node: an asynchronous pair that reads and writes a
 * GoogleAcl, with a flag choosing the bucket's default ACL, and synchronous helpers that inspect
 * or return a GoogleAcl and classify or validate scope identifiers. The asynchronous calls need an
 * IProject and a node ID; the helpers work on the passed values alone.
 */
using JalvaDor.Contracts.Projects;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Google.Contracts.AccessControl
{
  public interface IGoogleAclService
  {
    Task<GoogleAcl> GetAclAsync(IProject project, string nodeID, bool defaultBucketAcl, CancellationToken cancellationToken = default(CancellationToken));

    Task SetAclAsync(IProject project, string nodeID, GoogleAcl acl, bool defaultBucketAcl,
      CancellationToken cancellationToken = default(CancellationToken));

    bool IsPubliclyReadable(GoogleAcl acl);

    GoogleAcl MakePubliclyReadable(GoogleAcl acl, bool readable);

    GoogleAcl Normalize(GoogleAcl acl);

    GoogleAclScopeIdCategory DetectAclScopeIdCategory(string id);

    string ValidateAclScopeId(string id, GoogleAclScopeIdCategory? category = default(GoogleAclScopeIdCategory?));
  }
}

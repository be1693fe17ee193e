// The ACL model of the Google contracts (missing from the first commit): what GoogleAclConverter, GoogleAclService
// and the ACL editor read and write.
using System;
using System.Linq;

namespace JalvaDor.Google.Contracts.AccessControl
{
  public sealed class GoogleAclScope
  {
    public GoogleAclScopeType Type { get; set; }

    /// <summary>The ID, e-mail address or domain, as the type says.</summary>
    public string Id { get; set; }

    public string Name { get; set; }
  }

  public sealed class GoogleAclEntry
  {
    public GoogleAclEntry()
    {
      this.Scope = new GoogleAclScope();
    }

    public GoogleAclPermission Permission { get; set; }

    public GoogleAclScope Scope { get; private set; }

    public GoogleAclEntry Clone()
    {
      var clone = new GoogleAclEntry { Permission = this.Permission };
      clone.Scope.Type = this.Scope.Type;
      clone.Scope.Id = this.Scope.Id;
      clone.Scope.Name = this.Scope.Name;
      return clone;
    }
  }

  public sealed class GoogleAcl
  {
    public string OwnerId { get; set; }

    public GoogleAclEntry[] Entries { get; set; }

    public GoogleAcl Clone()
    {
      return new GoogleAcl
      {
        OwnerId = this.OwnerId,
        Entries = this.Entries == null ? null : this.Entries.Select(e => e.Clone()).ToArray()
      };
    }
  }
}

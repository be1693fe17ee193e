/*
 * Categories an ACL scope identifier can fall into, as returned by
 * IGoogleAclService.DetectAclScopeIdCategory.
 */
namespace JalvaDor.Google.Contracts.AccessControl
{
  public enum GoogleAclScopeIdCategory
  {
    Id,
    Email,
    Domain,

    ProjectTeam,

    DomainOrUserByValue
  }
}

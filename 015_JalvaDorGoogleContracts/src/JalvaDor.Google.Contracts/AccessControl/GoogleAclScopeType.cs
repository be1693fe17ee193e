/*
 * ACL scope kinds numbered explicitly from 1, so the default value 0 matches no member.
 */
namespace JalvaDor.Google.Contracts.AccessControl
{
  public enum GoogleAclScopeType
  {
    AllUsers = 1,
    AllAuthenticatedUsers = 2,
    GroupByID = 3,
    GroupByEmail = 4,
    GroupByDomain = 5,
    UserByID = 6,
    UserByEmail = 7
  }
}

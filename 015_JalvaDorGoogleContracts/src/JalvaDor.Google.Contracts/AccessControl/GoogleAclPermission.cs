/*
 * Names four ACL permission levels; None is declared last, so it is 3 and the default value 0 is
 * Read.
 */
namespace JalvaDor.Google.Contracts.AccessControl
{
  public enum GoogleAclPermission
  {
    Read,
    Write,
    FullControl,
    None
  }
}

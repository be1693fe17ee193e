/*
 * Two authentication kinds for a connection; AccessKeys is first, so it is the default value 0.
 */
namespace JalvaDor.Google.Contracts.Connection
{
  public enum GoogleAuthenticationType
  {
    AccessKeys,

    OAuth2
  }
}

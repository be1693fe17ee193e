/*
 * Contract for showing a UI that requests OAuth user authorization from the given parameters.
 */
namespace JalvaDor.Google.Contracts.Authentication.UI
{
  public interface IGoogleOAuthUserAuthorizationRequestUIService
  {
    void ShowRequestAuthorizationUI(GoogleOAuthUserAuthorizationRequestParameters parameters);
  }
}

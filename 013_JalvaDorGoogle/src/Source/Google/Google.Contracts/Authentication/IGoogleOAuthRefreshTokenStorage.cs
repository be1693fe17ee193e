/*
 * Declares storage for OAuth refresh tokens, looked up, saved and removed by client ID and client
 * secret.
 */
namespace JalvaDor.Google.Contracts.Authentication
{
    public interface IGoogleOAuthRefreshTokenStorage
    {
        string GetToken(string clientID, string clientSecret);

        void StoreToken(string clientID, string clientSecret, string token);

        bool RemoveToken(string clientID, string clientSecret);
    }
}

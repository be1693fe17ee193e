// The settings of a Google Cloud Storage connection (missing from the first commit), as its connection string has them.
namespace JalvaDor.Google.Contracts.Connection
{
  public sealed class GoogleConnectionData
  {
    public string ProjectID { get; set; }

    public GoogleAuthenticationType Authentication { get; set; }

    public string AccessKey { get; set; }

    public string SecretKey { get; set; }

    public string ClientID { get; set; }

    public string ClientSecret { get; set; }

    public bool UseSsl { get; set; }

    /// <summary>The XML API endpoint; null for the public one (storage.googleapis.com).</summary>
    public string Endpoint { get; set; }

    public bool IsOpenAuth
    {
      get { return this.Authentication == GoogleAuthenticationType.OAuth2; }
    }
  }
}

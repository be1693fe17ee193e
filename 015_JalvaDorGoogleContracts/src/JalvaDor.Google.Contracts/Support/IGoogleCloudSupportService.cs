/*
 * Exposes the identifier string of the Google cloud type.
 */
namespace JalvaDor.Google.Contracts.Support
{
  public interface IGoogleCloudSupportService
  {
    string CloudTypeID { get; }
  }
}

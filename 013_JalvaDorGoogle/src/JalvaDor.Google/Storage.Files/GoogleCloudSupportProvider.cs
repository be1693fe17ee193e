/*
 * Describes Google Cloud Storage to the host as a supported cloud type and is exported under two
 * contracts. The ID and display name are fixed strings, while the image is read from the imported
 * UI service on every access.
 */
using JalvaDor.Contracts.Cloud.Support;
using JalvaDor.Google.Contracts.Support;
using JalvaDor.Google.Contracts.UI;
using System.ComponentModel.Composition;

[Export(typeof(ICloudSupportProvider))]
[Export(typeof(IGoogleCloudSupportService))]
internal sealed class GoogleCloudSupportProvider : ICloudSupportProvider, IGoogleCloudSupportService
{
  [Import]
  private IGoogleCloudSupportUIService _supportUIService;

  public GoogleCloudSupportProvider()
  { }

  public string CloudTypeID
  {
    get
    {
      return "GOOGLE_CLOUD_STORAGE";
    }
  }

  public string CloudName
  {
    get
    {
      return "Google Cloud Storage";
    }
  }

  public object CloudImage
  {
    get
    {
      return this._supportUIService.CloudImage;
    }
  }
}

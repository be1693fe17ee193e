using System.ComponentModel.Composition;
using JalvaDor.Google.Contracts.UI;

/// <summary>
/// Supports cloud operations.
/// </summary>
[Export(typeof(IGoogleCloudSupportUIService))]
internal sealed class CloudSupportUiService : 
    IGoogleCloudSupportUIService
{
    /// <summary>
    /// Gets the cloud image.
    /// </summary>
    /// <value>
    /// The cloud image.
    /// </value>
    public object CloudImage
    {
        get
        {
            return ResourceImages.GetCloudBitmap();
        }
    }
}

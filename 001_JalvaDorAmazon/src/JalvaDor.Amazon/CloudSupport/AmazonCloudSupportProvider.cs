/*
 * Registers the Amazon cloud through MEF under both the generic and the Amazon-specific support
 * contracts. The ID and name are looked-up strings, and the image comes from the imported UI
 * service.
 */
using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.Support;
using JalvaDor.Amazon.Contracts.UI;
using JalvaDor.Contracts.Cloud.Support;

[Export( typeof( ICloudSupportProvider ) )]
[Export( typeof( IAmazonCloudSupportService ) )]
internal sealed class AmazonCloudSupportProvider: ICloudSupportProvider, IAmazonCloudSupportService
{
  [Import] private IAmazonCloudSupportUIService uiService;

  public string CloudTypeID
  {
    get { return AnnotationKeyLookup.bgn( -206513116 ); }
  }

  public string CloudName
  {
    get { return AnnotationKeyLookup.bgn( -206513097 ); }
  }

  public object CloudImage
  {
    get { return this.uiService.CloudImage; }
  }
}

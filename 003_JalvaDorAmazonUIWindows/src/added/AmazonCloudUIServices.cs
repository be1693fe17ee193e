// Missing from the first commit: the images of the Amazon cloud and of its connections in the Cloud Explorer
// (IAmazonCloudSupportUIService, IAmazonCloudConnectionUIService have no implementation), after the FTP ones.
using System;
using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.UI;

[Export(typeof(IAmazonCloudSupportUIService))]
internal sealed class AmazonCloudSupportUIService : IAmazonCloudSupportUIService
{
    public object CloudImage => ImageResources.GetBitmap1();
}

[Export(typeof(IAmazonCloudConnectionUIService))]
internal sealed class AmazonCloudConnectionUIService : IAmazonCloudConnectionUIService
{
    public object CloudExplorerConnectionImage => ImageResources.GetBitmap1();

    public string CloudExplorerConnectionIconReference =>
        new Uri(typeof(AmazonCloudConnectionUIService).Assembly.EscapedCodeBase).LocalPath + ",0";

    public object CloudExplorerBlobStorageImage => ImageResources.GetBitmap4();
}

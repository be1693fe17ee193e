// Missing from the first commit: the images of an Azure connection and of its storage services in the Cloud Explorer
// (IAzureCloudConnectionUIService had no implementation; 004's AzureStorageCloudProvider imports it), after the Amazon one.
using System;
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.UI;

[Export(typeof(IAzureCloudConnectionUIService))]
internal sealed class AzureCloudConnectionUIService : IAzureCloudConnectionUIService
{
    public object CloudExplorerConnectionImage => ResourceStrings.GetBitmapSeven();

    public string CloudExplorerConnectionIconReference =>
        new Uri(typeof(AzureCloudConnectionUIService).Assembly.EscapedCodeBase).LocalPath + ",0";

    public object CloudExplorerBlobStorageImage => ResourceStrings.GetBitmapEight();

    public object CloudExplorerFileStorageImage => ResourceStrings.GetBitmapTwo();

    public object CloudExplorerTableStorageImage => ResourceStrings.GetBitmapFive();

    public object CloudExplorerQueueStorageImage => ResourceStrings.GetBitmapFour();
}

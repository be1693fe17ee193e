// Missing from the first commit: AzureConnectionData.GetAccount() and IAzureConnectionService.TestAccountPermissions,
// which the connection dialog calls (neither stands in the Azure contracts). The storage account from the dialog's
// fields, and whether its key may list the blob containers (true), is refused (false) or could not be checked (null).
using JalvaDor.Azure.Contracts.Connection;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;

namespace App.Connections
{
    internal static class AccountAccess
    {
        public static CloudStorageAccount GetAccount(this AzureConnectionData data)
        {
            if (data.IsDevelopmentStorage)
                return CloudStorageAccount.DevelopmentStorageAccount;
            return new CloudStorageAccount(new StorageCredentials(data.AccountName, data.AccountKey), data.UseSsl);
        }

        public static bool? TestAccountPermissions(this IAzureConnectionService service, CloudStorageAccount account)
        {
            try
            {
                account.CreateCloudBlobClient().ListContainersSegmented(null, ContainerListingDetails.None, 1, null, null, null);
                return true;
            }
            catch (StorageException e) when (e.RequestInformation?.HttpStatusCode == 403)
            {
                return false;
            }
            catch (StorageException)
            {
                return null;
            }
        }
    }
}

// Missing from the first commit: what the connection dialog hands to its CDN settings window and reads back
// (the CDN endpoint, the public access level of new containers, and the dialog's "Use development storage" state, kept as IsEnabled the way the dialog sets it).
using Microsoft.WindowsAzure.Storage.Blob;

namespace App.Connections
{
    internal sealed class ContainerAccessSettings
    {
        private string containerName;
        private BlobContainerPublicAccessType publicAccess;
        private bool isEnabled;

        public string GetContainerName() => containerName;
        public void SetContainerName(string value) => containerName = value;
        public BlobContainerPublicAccessType GetPublicAccess() => publicAccess;
        public void SetPublicAccess(BlobContainerPublicAccessType value) => publicAccess = value;
        public bool GetIsEnabled() => isEnabled;
        public void SetIsEnabled(bool value) => isEnabled = value;
    }
}

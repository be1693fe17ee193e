// Missing from the first commit: written from its callers (WorkspaceExplorerController.AddNewProject, CloudProviderPickerWindow).
// What the provider picker offers (the storages that can be added) and what was picked.
using JalvaDor.Contracts.Cloud.Support;

namespace Dialogs
{
    internal sealed class NewProjectOptions
    {
        private ICloudSupportProvider[] providers;
        private string selectedCloudTypeID;

        public void SetProviders(ICloudSupportProvider[] value)
        {
            providers = value;
        }

        public ICloudSupportProvider[] GetCloudProviders()
        {
            return providers;
        }

        public void SetCloudTypeId(string cloudTypeID)
        {
            selectedCloudTypeID = cloudTypeID;
        }

        public string GetSelectedCloudTypeID()
        {
            return selectedCloudTypeID;
        }
    }
}

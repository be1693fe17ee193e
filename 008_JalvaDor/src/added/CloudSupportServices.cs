// Missing from the first commit: ICloudSupportService and ICloudConnectionImportService, imported by the workspace
// explorer (018 WorkspaceExplorerController) and exported by none. Each lists the providers the storage parts export:
// the kinds of connection the user can create, and the importers of connections from dropped data.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.Cloud.Support;

namespace Services
{
    [Export(typeof(ICloudSupportService))]
    internal sealed class CloudSupportService : ICloudSupportService
    {
        [ImportMany]
        private IEnumerable<ICloudSupportProvider> providers = null;

        public ICloudSupportProvider[] Providers => providers.ToArray();
    }

    [Export(typeof(ICloudConnectionImportService))]
    internal sealed class CloudConnectionImportService : ICloudConnectionImportService
    {
        [ImportMany]
        private IEnumerable<ICloudConnectionImportProvider> providers = null;

        public IEnumerable<ICloudConnectionImportProvider> Providers => providers;
    }
}

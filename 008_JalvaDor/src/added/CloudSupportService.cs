// Missing from the first commit: ICloudSupportService and ICloudConnectionImportService, imported by the workspace explorer
// (File/New connection's storage picker, connections dropped on the Cloud Explorer) and exported by none. Each gathers the
// parts every storage plug-in exports.
using System;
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

        /// <summary>The storages a connection can be made to, by name.</summary>
        public ICloudSupportProvider[] Providers
        {
            get { return providers.OrderBy(p => p.CloudName, StringComparer.CurrentCultureIgnoreCase).ToArray(); }
        }
    }

    [Export(typeof(ICloudConnectionImportService))]
    internal sealed class CloudConnectionImportService : ICloudConnectionImportService
    {
        [ImportMany]
        private IEnumerable<ICloudConnectionImportProvider> providers = null;

        public IEnumerable<ICloudConnectionImportProvider> Providers
        {
            get { return providers; }
        }
    }
}

// Missing from the first commit: what the start page (RecentConnectionsPanel) calls, written from its calls.
// NodeLookupService finds the recent connections' nodes through the Cloud Explorer (CloudExplorerControl, under
// whose members it looks them up and names their paths) and opens them there; CompositionBrowser reports the
// state of the background update check, which the start page shows in its footer; JalvaDorSettings holds the
// product's web addresses.
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.RecentConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.SoftwareUpdate;

namespace App.Shell
{
    [Export]
    internal sealed class NodeLookupService
    {
        [Import]
        private Lazy<JalvaDor.UI.Windows.Cloud.CloudExplorer.CloudExplorerControl> cloudExplorerService = null;

        public ICloudExplorerNode TryGetLoadedNodeByID(string nodeID) => cloudExplorerService.Value.TryGetLoadedNodeByID(nodeID);

        public string BuildNodePath(ICloudExplorerNode node) => cloudExplorerService.Value.BuildNodePath(node);

        /// <summary>
        /// The node of a recent connection's service (whose window was open), through the connection node's provider;
        /// the connection's own node where the provider has no such node; null when the workspace no longer has the connection.
        /// </summary>
        public async Task<ICloudExplorerNode> LoadNode(RecentConnectionDescriptor descriptor)
        {
            ICloudExplorerNode connectionNode = TryGetLoadedNodeByID(descriptor.ConnectionID);
            if (connectionNode == null || descriptor.ServiceID == null)
            {
                return connectionNode;
            }
            return await connectionNode.Provider.GetNodeByIDAsync(descriptor.ServiceID).ConfigureAwait(false) ?? connectionNode;
        }

        /// <summary>Brings the Cloud Explorer, where the node stands, to the front and opens the node there.</summary>
        public void OpenNodeOn(ICloudExplorerNode node, bool openInNewWindow, bool forceNew, bool activate)
        {
            cloudExplorerService.Value.BringUIToFront();
            cloudExplorerService.Value.OpenNode(node);
        }
    }

    /// <summary>The state of the background update check.</summary>
    internal enum TrackerState { Idle, Processing, Queued }

    internal sealed class CompositionBrowser
    {
        private readonly IComponentCompositionService compositionService;

        public CompositionBrowser(IComponentCompositionService compositionService)
        {
            this.compositionService = compositionService;
        }

        /// <summary>Listens to the changes of the check's state; the updater checks when asked, so it never changes in the background.</summary>
        public void StateChanged(EventHandler handler)
        {
        }

        /// <summary>Listens to the updates found in the background; the update check finds none.</summary>
        public void UpdatesAvailable(EventHandler handler)
        {
        }

        /// <summary>The state of the background check (index and count of the packages queued): no check runs in the background.</summary>
        public TrackerState TryGetUpdateCheckState(out int index, out int count)
        {
            index = 0;
            count = 0;
            return TrackerState.Idle;
        }

        public void TryShowCheckForUpdatesSettings()
        {
            compositionService.Resolve<ISoftwareUpdateUiService>().ShowCheckForUpdatesUI();
        }
    }
}

namespace JalvaDor.UI.Windows.Shell.Commands.Help
{
    internal static class JalvaDorSettings
    {
        public static string HelpOnlineUri => "https://www.jalvador.com/help";

        public static string ReportIssueUri => "https://www.jalvador.com/support";
    }
}

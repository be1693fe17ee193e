/*
 * Contract for a connection's UI: add it, remove it, apply changed connection settings, and supply
 * the explorer node provider.
 */
using JalvaDor.Contracts.CloudExplorer;

namespace JalvaDor.Contracts.Cloud
{
    public interface ICloudUiProvider
    {
        CloudConnectionInfo Connection { get; }
        void AddUi();
        void RemoveUi();
        void ApplyConnectionChanges(CloudConnectionInfo connection);

        ICloudExplorerNodeProvider CloudExplorerNodeProvider { get; }
    }
}

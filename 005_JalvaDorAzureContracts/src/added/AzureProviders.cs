// Missing from the first commit: the Azure tables and queues providers' contracts, written from their
// implementations in 004 (AzureTablesProvider2, AzureQueuesProvider) and the services that hand them out.
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Queues.ContextInfo;
using JalvaDor.Contracts.Queues.Provider;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.Contracts.Tables.Provider;

namespace JalvaDor.Azure.Contracts.Tables
{
    public interface IAzureTablesProvider : ITablesProvider, ITablesContextInfoProvider
    {
        IProject Project { get; }
    }
}

namespace JalvaDor.Azure.Contracts.Queues
{
    public interface IAzureQueuesProvider : IQueuesProvider, IQueuesContextInfoProvider
    {
        IProject Project { get; }
    }
}

namespace JalvaDor.Azure.Contracts.Shares.FileSystem
{
    /// <summary>A file system node of the Azure file shares (004's AzureShareFileSystemNode).</summary>
    public interface IAzureShareFileSystemNode : JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode
    {
    }
}

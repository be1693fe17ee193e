/*
 * Azure share file system node type that adds nothing beyond the provider's node base.
 */
using JalvaDor.Azure.Contracts.Shares.FileSystem;

sealed class AzureShareFileSystemNode : JalvaDor.Contracts.Files.FileSystem.Provider.FileSystemNodeBase, IAzureShareFileSystemNode
{
    public AzureShareFileSystemNode()
    {
    }
}

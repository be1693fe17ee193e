// Added: the lost half of AzureShareFilePropertiesProvider (RALLEREX/Windows.UI/Properties/Service.cs): the properties
// it reads, the checks of a new name and quota, and the changes it hands to the property saving UI, which saves them
// through the shares' saving provider (004 FilePropertySavingProvider: ContentType, CacheControl, Quota, Cors); a new
// name goes to the rename operation of the file operations UI.
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Windows.Contracts.UI.Files.FileOperations;

internal sealed partial class AzureShareFilePropertiesProvider
{
    private const FileSystemNodeProperties NodeProperties = FileSystemNodeProperties.Default | FileSystemNodeProperties.Checksum |
        FileSystemNodeProperties.ContentType | FileSystemNodeProperties.CacheControl;

    // A share's quota in GB (Azure Files: 1 to 5120).
    private const int MaxQuota = 5120;

    [Import]
    private Lazy<IFileOperationsUIControlService> m_FileOperationsUIControlServiceLazy = null;

    private void OnValidatePropertyValue(PropertyItem item, string value, ValidatePropertyValueEventArgs e)
    {
        var ids = (string[])item.Tag;
        var provider = m_AzureFileSystemServiceLazy.Value.GetSharesProvider(GetProject());
        e.IsValid = m_AzureFileSystemServiceLazy.Value.GetSharesContextInfoProvider(GetProject()).ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters
        {
            ParentID = provider.GetParentNodeID(ids[0]),
            NodeType = provider.GetNodeByID(ids[0], FileSystemNodeProperties.Type).NodeType,
            NodeName = value
        }) == null;
    }

    private Task OnNamePropertyValueChangedAsync(IAzureShareFileSystemProvider provider, PropertyItem item, PropertyValueChangedEventArgs e)
    {
        BlobContainerPropertiesProvider.Rename(provider, m_FileOperationsUIControlServiceLazy.Value, ((string[])item.Tag)[0], e.NewValue as string);
        return Task.CompletedTask;
    }

    private Task OnContentTypePropertyValueChangedAsync(IAzureShareFileSystemProvider provider, PropertyItem item, PropertyValueChangedEventArgs e) =>
        SaveChangesAsync(provider, (string[])item.Tag, "ContentType", e.NewValue);

    private Task OnCacheControlPropertyValueChangedAsync(IAzureShareFileSystemProvider provider, PropertyItem item, PropertyValueChangedEventArgs e) =>
        SaveChangesAsync(provider, (string[])item.Tag, "CacheControl", e.NewValue);

    private void OnValidateQuotaPropertyValue(PropertyItem item, object value, ValidatePropertyValueEventArgs e)
    {
        e.IsValid = Int32.TryParse(Convert.ToString(value), out int quota) && quota >= 1 && quota <= MaxQuota;
    }

    private Task OnFileShareNominalQuotaPropertyValueChangedAsync(IAzureShareFileSystemProvider provider, PropertyItem item, PropertyValueChangedEventArgs e) =>
        SaveChangesAsync(provider, (string[])item.Tag, "Quota", Convert.ToString(e.NewValue));

    private Task SaveChangesAsync(IAzureShareFileSystemProvider provider, string[] ids, string changeType, object newValue)
    {
        m_FilePropertySavingUIServiceLazy.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
        {
            Project = GetProject(),
            ServiceName = provider.ServiceName,
            ChangeInfos = ids.Select(id => new FilePropertyChangeInfo { FileNodeID = id, ChangeType = changeType, NewValue = newValue }).ToArray()
        });
        return Task.CompletedTask;
    }

    /// <summary>Reads the CORS rules of the account's file service for the CORS editor.</summary>
    private sealed class AzureCorsServiceHelper
    {
        private readonly AzureShareFilePropertiesProvider owner;
        private readonly IAzureShareFileSystemProvider provider;

        public AzureCorsServiceHelper(AzureShareFilePropertiesProvider owner, IAzureShareFileSystemProvider provider)
        {
            this.owner = owner;
            this.provider = provider;
        }

        public Task<CorsConfiguration> GetCorsConfiguration(CancellationToken cancellationToken) =>
            owner.m_AzureCorsServiceLazy.Value.GetCorsAsync(owner.GetProject(), provider.ServiceName, cancellationToken);
    }
}

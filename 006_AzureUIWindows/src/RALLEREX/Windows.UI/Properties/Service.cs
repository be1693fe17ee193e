/*
 * Builds the property-editor entries for one or more selected nodes of an Azure file share, using
 * the shares provider and context-info provider that the imported Azure file system service
 * returns for the project stored through SetProject. LoadPropertiesAsync fetches every node
 * concurrently, then gives each property a value only when all selected nodes agree on it. A
 * selection made only of files gets file details and a public link. A selection made only of
 * shares gets quota, used capacity and a CORS editor. Any other selection gets just name and URI.
 * Editable items hook ValidateValue and ValueChanged to handlers that receive the same shares
 * provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.FilesCommon.Cors;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink;
using JalvaDor.Azure.Contracts.Shares;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using JalvaDor.Contracts;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Windows.Contracts.Files.Properties;
using Microsoft.WindowsAzure.Storage.File;
using Microsoft.WindowsAzure.Storage.File.Protocol;

internal sealed partial class AzureShareFilePropertiesProvider : FileSystemPropertiesServiceProviderBase, IFileSystemPropertiesServiceProvider
{
  #region Fields

  /// <summary>
  /// Used only to satisfy the imports of the CORS value editor created in LoadPropertiesAsync.
  /// </summary>
  [Import]
  private IComponentCompositionService m_ComponentCompositionService = null;

  [Import]
  private Lazy<IPropertyEditorService> m_PropertyEditorServiceLazy = null;

  [Import]
  private Lazy<IAzureFileSystemService> m_AzureFileSystemServiceLazy = null;

  [Import]
  private Lazy<IFilePropertySavingUIService> m_FilePropertySavingUIServiceLazy = null;

  /// <summary>
  /// Null until SetProject runs. LoadPropertiesAsync reads it through GetProject to pick the
  /// providers and the public-link project, so it must be set before loading.
  /// </summary>
  private IProject m_Project = null;

  [Import]
  private Lazy<IAzurePublicLinkService> m_AzurePublicLinkServiceLazy = null;

  [Import]
  private Lazy<IAzureCorsService> m_AzureCorsServiceLazy = null;

  [Import]
  private Lazy<IFileSystemProviderHelperService> m_FileSystemProviderHelperServiceLazy = null;

  #endregion

  #region Methods

  public IProject GetProject()
  {
    return m_Project;
  }

  public void SetProject(IProject project)
  {
    m_Project = project;
  }

  /// <summary>
  /// Resolves a share reference for each ID and fetches all their attributes in parallel before
  /// reading Properties.Quota. The IDs must be non-empty because First is called on the result.
  /// LoadPropertiesAsync returns early on an empty selection, which guarantees this.
  /// </summary>
  private async Task<int?> GetFileShareNominalQuotaAsync(IAzureShareFileSystemProvider shareFileSystemProvider, string[] fileShareIDs, CancellationToken cancellationToken)
  {
    var azureFileShares = fileShareIDs.Select(shareFileSystemProvider.GetShareReference).ToArray();
    await Task.WhenAll(azureFileShares.Select(item => item.FetchAttributesAsync(cancellationToken))).ConfigureAwait(false);

    var quotas = azureFileShares.Select(item => item.Properties.Quota);

    // Returns the common quota, or null when the shares disagree. For example, quotas 100 and 100
    // give 100, while 100 and 200 give null.
    return quotas.GroupBy(item => item).Count() <= 1 ? quotas.First() : (int?)null;
  }

  /// <summary>
  /// Requests share statistics in parallel. The task list is materialised so each Result can be
  /// read after WhenAll without starting the requests again.
  /// </summary>
  private async Task<int?> GetFileShareUsedCapacityAsync(IAzureShareFileSystemProvider shareFileSystemProvider, string[] fileShareIDs, CancellationToken cancellationToken)
  {
    var getFileShareUsageTasks = fileShareIDs.Select(shareFileSystemProvider.GetShareReference).Select(item => item.GetStatsAsync(cancellationToken)).ToList();
    await Task.WhenAll(getFileShareUsageTasks).ConfigureAwait(false);

    var usages = getFileShareUsageTasks.Select(item => item.Result.Usage);

    // Same agreement rule as the quota: Usage values 5 and 5 give 5, while 5 and 7 give null.
    return usages.GroupBy(item => item).Count() <= 1 ? usages.First() : (int?)null;
  }

  /// <summary>
  /// Returns null for a null or empty selection, so the code after this check may index element 0
  /// of both arrays.
  /// </summary>
  public async Task<PropertyEditorLoadingResult> LoadPropertiesAsync(string[] fileSystemNodeIDs, string nodeName, CancellationToken cancellationToken)
  {
    if (fileSystemNodeIDs == null || fileSystemNodeIDs.Length == 0)
      return null;

    var shareFileSystemProvider = m_AzureFileSystemServiceLazy.Value.GetSharesProvider(GetProject());
    var shareFileSystemContextInfoProvider = m_AzureFileSystemServiceLazy.Value.GetSharesContextInfoProvider(GetProject());

    // The node lookups do not receive the cancellation token. Cancellation is only observed by the
    // ThrowIfCancellationRequested checks between building steps.
    var getFileSystemNodesTasks = fileSystemNodeIDs.Select(fileSystemNodeID => shareFileSystemProvider.GetNodeByIDAsync(fileSystemNodeID, NodeProperties)).ToList();
    await Task.WhenAll(getFileSystemNodesTasks).ConfigureAwait(false);
    // Results keep the order of fileSystemNodeIDs because they are read from the ordered task
    // list.
    var fileSystemNodes = getFileSystemNodesTasks.Select(task => task.Result).ToArray();

    cancellationToken.ThrowIfCancellationRequested();

    // Renaming is allowed only for a single node whose parent, found from the first ID, permits
    // it. If the selected names differ, the value becomes the localized multiple-entries text
    // instead of a name.
    var nameProperty = new PropertyItem
    {
      ID = "Name",
      Name = "Name",
      IsEditable = (fileSystemNodes.Length == 1) && shareFileSystemContextInfoProvider.CanRename(shareFileSystemProvider.GetParentNodeID(fileSystemNodeIDs[0])),
      Tag = fileSystemNodeIDs,
      Value = fileSystemNodes.GroupBy(item => item.Name).Count() > 1 ? LocalizedStrings.PropertiesEditor_MultipleEntriesValue : fileSystemNodes[0].Name
    };
    nameProperty.ValidateValue += (sender, e) => OnValidatePropertyValue(sender as PropertyItem, e.NewValue as string, e);
    // The async lambda makes the event handler async void, so an exception from the save is not
    // returned to the code that raised the event.
    nameProperty.ValueChanged += async (sender, e) => await OnNamePropertyValueChangedAsync(shareFileSystemProvider, sender as PropertyItem, e);

    cancellationToken.ThrowIfCancellationRequested();

    var uriProperty = new PropertyItem
    {
      ID = "URI",
      Name = "URI",
      IsEditable = false,
      Tag = fileSystemNodeIDs,
      Value = fileSystemNodes.GroupBy(item => item.Path).Count() > 1 ? null : fileSystemNodes[0].Path,
    };

    cancellationToken.ThrowIfCancellationRequested();

    PropertyItem[] properties;

    // True only when no selected node is a container, so every node here has file-level Size,
    // Checksum, ContentType and CacheControl.
    var isOnlyFiles = fileSystemNodes.Count(item => item.NodeType != FileSystemNodeType.Container) == fileSystemNodes.Length;

    if (isOnlyFiles)
    {
      var sizeProperty = new PropertyItem
      {
        ID = "Size",
        Name = "Size",
        IsEditable = false,
        Tag = fileSystemNodeIDs,
        ValueConverter = m_PropertyEditorServiceLazy.Value.CreateFileSizePropertyValueConverter(true)
      };
      // Size is shown only when every file has the same size. Otherwise it is null and the
      // file-size converter receives null.
      sizeProperty.Value = fileSystemNodes.GroupBy(item => item.Size).Count() <= 1 ? fileSystemNodes[0].Size : null;

      cancellationToken.ThrowIfCancellationRequested();

      var checksumProperty = new PropertyItem
      {
        ID = "Checksum",
        Name = "Checksum",
        Category = "FileShareDetails",
        IsEditable = false,
        Tag = fileSystemNodeIDs,
        Value = fileSystemNodes.GroupBy(item => item.Checksum).Count() > 1 ? null : fileSystemNodes[0].Checksum,
        Description = LocalizedStrings.PropertiesEditor_ChecksumProperty_Description
      };

      cancellationToken.ThrowIfCancellationRequested();

      var lastModificationTimeProperty = new PropertyItem
      {
        ID = "LastModificationTime",
        Name = "LastModifiedTime",
        IsEditable = false,
        Tag = fileSystemNodeIDs,
        ValueConverter = m_PropertyEditorServiceLazy.Value.CreateDateTimePropertyValueConverter()
      };
      lastModificationTimeProperty.Value = fileSystemNodes.GroupBy(item => item.LastModificationTimeUtc).Count() <= 1 ? fileSystemNodes[0].LastModificationTimeUtc : null;

      cancellationToken.ThrowIfCancellationRequested();

      // ContentType and CacheControl are the only editable file details. Their description
      // combines shared helper text with an Azure-specific extension.
      var contentTypeProperty = new PropertyItem
      {
        ID = "ContentType",
        Name = "ContentType",
        Category = "FileShareDetails",
        IsEditable = true,
        Tag = fileSystemNodeIDs,
        Value = fileSystemNodes.GroupBy(item => item.ContentType).Count() > 1 ? null : fileSystemNodes[0].ContentType,
        Description = String.Concat(m_FileSystemProviderHelperServiceLazy.Value.GetContentTypePropertyDescription(), LocalizedStrings.PropertiesEditor_ContentTypeProperty_Description_Extension)
      };
      contentTypeProperty.ValueChanged += async (sender, e) => await OnContentTypePropertyValueChangedAsync(shareFileSystemProvider, sender as PropertyItem, e);

      cancellationToken.ThrowIfCancellationRequested();

      var cacheControlProperty = new PropertyItem
      {
        ID = "CacheControl",
        Name = "CacheControl",
        Category = "FileShareDetails",
        IsEditable = true,
        Tag = fileSystemNodeIDs,
        Value = fileSystemNodes.GroupBy(item => item.CacheControl).Count() > 1 ? null : fileSystemNodes[0].CacheControl,
        Description = m_FileSystemProviderHelperServiceLazy.Value.GetCacheControlPropertyDescription()
      };
      cacheControlProperty.ValueChanged += async (sender, e) => await OnCacheControlPropertyValueChangedAsync(shareFileSystemProvider, sender as PropertyItem, e);

      cancellationToken.ThrowIfCancellationRequested();

      var fileProperties = new List<PropertyItem>();
      fileProperties.AddRange(new[]
      {
        nameProperty,
        lastModificationTimeProperty,
        sizeProperty,
        uriProperty,
        contentTypeProperty,
        cacheControlProperty,
        checksumProperty
      });

      var publicLinkProperty = new PropertyItem
      {
        ID = "PublicLink",
        Name = "PublicLink",
        IsEditable = false,
        Tag = fileSystemNodeIDs
      };
      // A link is requested only for a single selected file, in shared access signature mode. With
      // several files the value stays null and no service call is made.
      publicLinkProperty.Value = fileSystemNodeIDs.Length > 1
        ? null
        : await m_AzurePublicLinkServiceLazy.Value.GetPublicLinkAsync(new AzurePublicLinkRetrievalConfiguration
          {
            Project = GetProject(),
            ServiceName = shareFileSystemProvider.ServiceName,
            Mode = AzurePublicLinkRetrievalMode.SharedAccessSignature,
            FileSystemNodeID = fileSystemNodeIDs[0]
          }, cancellationToken).ConfigureAwait(false);
      fileProperties.Add(publicLinkProperty);

      properties = fileProperties.ToArray();
    }
    else if (fileSystemNodeIDs.Count(item => shareFileSystemProvider.IsShareID(item)) == fileSystemNodeIDs.Length)
    {
      // This branch runs when every selected ID is a share ID. The quota can be edited, is
      // validated by OnValidateQuotaPropertyValue, and passes through without conversion.
      var fileShareNominalQuotaProperty = new PropertyItem
      {
        ID = "FileShareNominalQuota",
        Name = "FileShareNominalQuota",
        IsEditable = true,
        Tag = fileSystemNodeIDs,
        ValueConverter = new PassThroughValueConverter()
      };
      // Null here means the selected shares have different quotas. The quota helper is awaited
      // before the capacity helper, so the two fetches run one after the other.
      fileShareNominalQuotaProperty.Value = await GetFileShareNominalQuotaAsync(shareFileSystemProvider, fileSystemNodeIDs, cancellationToken).ConfigureAwait(false);
      fileShareNominalQuotaProperty.Description = LocalizedStrings.PropertiesEditor_FileShareNominalQuotaProperty_Description;
      fileShareNominalQuotaProperty.ValidateValue += (sender, e) => OnValidateQuotaPropertyValue(sender as PropertyItem, e.NewValue, e);
      fileShareNominalQuotaProperty.ValueChanged += async (sender, e) => await OnFileShareNominalQuotaPropertyValueChangedAsync(shareFileSystemProvider, sender as PropertyItem, e);

      cancellationToken.ThrowIfCancellationRequested();

      // Unlike the other items, this one is given no Tag.
      var fileShareUsedCapacityProperty = new PropertyItem
      {
        ID = "FileShareUsedCapacity",
        Name = "FileShareUsedCapacity",
        IsEditable = false,
        ValueConverter = new PassThroughValueConverter()
      };
      fileShareUsedCapacityProperty.Value = await GetFileShareUsedCapacityAsync(shareFileSystemProvider, fileSystemNodeIDs, cancellationToken).ConfigureAwait(false);
      fileShareUsedCapacityProperty.Description = LocalizedStrings.PropertiesEditor_FileShareUsedCapacityProperty_Description;

      var corsProperty = new PropertyItem
      {
        ID = "CORSPolicies",
        Name = "CORSPolicies",
        Category = "FileShareCORSSettings",
        IsEditable = true,
        ValueConverter = m_PropertyEditorServiceLazy.Value.CreateMultipleEntriesPropertyValueConverter(),
      };
      // The delegate builds a new AzureCorsServiceHelper each time the editor asks for the CORS
      // configuration, so nothing is fetched while the properties load.
      var corsPoliciesValueEditor = new CloudPropertyValueEditor(async cancellation => await new AzureCorsServiceHelper(this, shareFileSystemProvider).GetCorsConfiguration(cancellation));
      corsPoliciesValueEditor.SetProject(shareFileSystemProvider.Project);
      corsPoliciesValueEditor.SetDisplayName(shareFileSystemProvider.ServiceName);
      corsProperty.ValueEditor = corsPoliciesValueEditor;
      corsProperty.Description = String.Concat(m_FileSystemProviderHelperServiceLazy.Value.GetCorsPropertyDescription(), LocalizedStrings.PropertiesEditor_CorsMultipleValue_Description_Extension);
      // The value editor is created with new rather than by composition, so its imports are filled
      // here before it is used.
      m_ComponentCompositionService.SatisfyImportsOnce(corsProperty.ValueEditor);

      cancellationToken.ThrowIfCancellationRequested();

      properties = new[]
      {
        nameProperty,
        uriProperty,
        fileShareUsedCapacityProperty,
        fileShareNominalQuotaProperty,
        corsProperty
      };
    }
    else
    {
      // A selection mixing files and containers, or containers that are not all shares, only gets
      // the name and URI.
      properties = new[] { nameProperty, uriProperty };
    }

    var fileSystemNodeNames = fileSystemNodes.Select(item => item.Name).ToArray();
    // TypeTitle takes the shared name or null. Title takes nameProperty.Value, which can be the
    // multiple-entries text.
    var title = fileSystemNodeNames.GroupBy(item => item).Count() > 1 ? null : fileSystemNodeNames[0];

    return new PropertyEditorLoadingResult
    {
      Properties = properties,
      Title = nameProperty.Value as string,
      TypeTitle = title
    };
  }

  #endregion
}

/*
 * Builds the property-editor rows shown for one or more selected Azure blob storage nodes and
 * returns them with a title and a type title. LoadPropertiesAsync resolves the selected IDs to
 * nodes through the blob provider that the Azure file system service returns for the current
 * project. It then picks a row set: file rows when every node is a file, container rows when every
 * ID is a container ID, and otherwise just name and path. When the selection covers several nodes,
 * a row shows a value only if all nodes share it. Editable rows hook their ValueChanged events to
 * Rename or SaveChanges. SetProject has to run before loading, because every service lookup and
 * link request reads the project back through GetProject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.FilesCommon.Cors;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Projects;
using JalvaDor.Windows.Contracts.Files.Properties;
using Gapotchenko.FX.Threading.Async;
using Microsoft.WindowsAzure.Storage.Blob;

internal sealed partial class BlobContainerPropertiesProvider : FileSystemPropertiesServiceProviderBase, IFileSystemPropertiesServiceProvider
{
    #region Fields

    /// <summary>
    /// These [Import] fields are set by the MEF container after construction, so they stay null
    /// until composition has run on this instance. Each Lazy wrapper resolves its service on the
    /// first access to Value.
    /// </summary>
    [Import]
    private IComponentCompositionService _componentCompositionService;

    [Import]
    private Lazy<IPropertyEditorService> _pdes;

    [Import]
    private Lazy<IAzureFileSystemService> _fileSystemService;

    [Import]
    private Lazy<IFilePropertySavingUIService> _filePropertySavingUIService;

    /// <summary>
    /// Not imported: this field is set only through SetProject. LoadPropertiesAsync reads it for
    /// provider lookups, public-link requests and the CORS query.
    /// </summary>
    private IProject _project;

    [Import]
    private Lazy<IAzurePublicLinkService> _publicLinkService;

    [Import]
    private Lazy<IAzureCorsService> _corsService;

    [Import]
    private Lazy<IFileSystemProviderHelperService> _helperService;

    public BlobContainerPropertiesProvider()
    {
    }

    #endregion
    #region Instance Methods

    public IProject GetProject()
    {
        return _project;
    }

    public void SetProject(IProject project)
    {
        _project = project;
    }

    /// <summary>
    /// Returns the public access level shared by all named containers, or null when they disagree.
    /// For example, Blob and Blob form one group and return Blob, while Blob and Off form two
    /// groups and return null. The array must be non-empty, because First is called when there are
    /// zero groups; LoadPropertiesAsync ensures this with its early return.
    /// </summary>
    private async Task<BlobContainerPublicAccessType?> GetPublicAccessLevel(IAzureBlobFileSystemProvider provider, string[] containerNames, CancellationToken cancellationToken)
    {
        // ToList starts every permission request once, and the requests run concurrently. Without
        // it, the deferred Select would call GetPermissionsAsync again each time the sequence is
        // enumerated, so the tasks awaited would not be the ones read below.
        var permissionTasks = containerNames.Select(x => provider.GetContainerReference(x).GetPermissionsAsync(null, null, null, cancellationToken)).ToList();
        await Task.WhenAll(permissionTasks).ConfigureAwait(false);

        // Result does not block here because WhenAll has already completed every task. This lazy
        // sequence is enumerated twice, once by GroupBy and once by First, but both passes read
        // the same finished tasks.
        var publicAccessLevels = permissionTasks.Select(x => x.Result.PublicAccess);

        BlobContainerPublicAccessType? containerPublicAccessLevel;

        if (publicAccessLevels.GroupBy(x => x).Count() <= 1)
            containerPublicAccessLevel = publicAccessLevels.First();
        else
            containerPublicAccessLevel = null;

        return containerPublicAccessLevel;
    }

    public async Task<PropertyEditorLoadingResult> LoadPropertiesAsync(string[] fileSystemNodeIDs, string selectedPropertyID, CancellationToken cancellationToken)
    {
        // Everything after this point indexes element 0 of the IDs and nodes, so an empty or null
        // selection has to leave here, and the caller gets null instead of a result.
        if ((fileSystemNodeIDs == null) || (fileSystemNodeIDs.Length == 0))
        {
            return null;
        }

        var blobContainerProvider = _fileSystemService.Value.GetBlobsProvider(GetProject());
        var blobContainerContentInfoProvider = _fileSystemService.Value.GetBlobsContextInfoProvider(GetProject());

        // The synchronous GetNodeByID lookups are run through AsyncBridge with the token. The
        // array keeps the order of the IDs, so fileSystemNodes[0] is the node for
        // fileSystemNodeIDs[0].
        var fileSystemNodes = await AsyncBridge.RunAsynchronously(() => fileSystemNodeIDs.Select(x => blobContainerProvider.GetNodeByID(x, NodeProperties, AzureBlobFileSystemNodeProperties.BlobType)).ToArray(), cancellationToken).ConfigureAwait(false);
        cancellationToken.ThrowIfCancellationRequested();

        PropertyItem nameProperty = new PropertyItem()
        {
            ID = nameof(IFileSystemNode.Name),
            Name = nameof(IFileSystemNode.Name)
        };

        // Renaming is offered only for a single selection, and only when the content-info provider
        // allows renames inside that node's parent.
        nameProperty.IsEditable = (fileSystemNodes.Length == 1) && blobContainerContentInfoProvider.CanRename(blobContainerProvider.GetParentNodeID(fileSystemNodeIDs[0]));
        nameProperty.Tag = fileSystemNodeIDs;
        // Names "a" and "b" make two groups and show the multiple-entries placeholder; names "a"
        // and "a" make one group and show "a".
        nameProperty.Value = fileSystemNodes.GroupBy(x => x.Name).Count() > 1 ? LocalizedStrings.MultipleEntriesValue : (object)fileSystemNodes[0].Name;

        nameProperty.ValidateValue += (s, e) =>
        {
        };

        nameProperty.ValueChanged += (s, e) =>
        {
            // Only the first ID is renamed. This relies on the row being editable only when
            // exactly one node is selected.
            Rename(blobContainerProvider, fileSystemNodeIDs[0], e.NewValue as string);
        };

        cancellationToken.ThrowIfCancellationRequested();

        // Unlike Name, differing paths give a null value rather than the placeholder.
        PropertyItem virtualPathProperty = new PropertyItem()
        {
            ID = nameof(IFileSystemNode.Path),
            Name = nameof(IFileSystemNode.Path),

            IsEditable = false,
            Tag = fileSystemNodeIDs,
            Value = fileSystemNodes.GroupBy(x => x.Path).Count() > 1 ? null : (object)fileSystemNodes[0].Path
        };

        // The metadata row is editable only for a single selection. Its editor is bound to the
        // first node, so with several nodes it still points at element 0.
        PropertyItem sourcePathProperty = new PropertyItem()
        {
            ID = MetadataPropertyName,
            Name = MetadataPropertyName,
            IsEditable = fileSystemNodeIDs.Length == 1,
            Tag = fileSystemNodeIDs,
            ValueConverter = _pdes.Value.CreateMultipleEntriesPropertyValueConverter()
        };

        var sourcePathEditor = new AzureBlobPropertyValueEditor(blobContainerProvider);
        sourcePathEditor.SetNodePath(fileSystemNodeIDs[0]);
        sourcePathProperty.ValueEditor = sourcePathEditor;

        // The editor was created with new rather than by the container, so SatisfyImportsOnce
        // fills its imports before the property grid uses it.
        _componentCompositionService.SatisfyImportsOnce(sourcePathProperty.ValueEditor);

        PropertyItem[] properties;

        // This is the file branch. It is taken when the count of File nodes equals the selection
        // size, so a single folder or container in the selection sends it elsewhere.
        if (fileSystemNodes.Count(x => x.NodeType == FileSystemNodeType.File) == fileSystemNodes.Length)
        {
            // Size uses the same rule as the other rows: null when sizes differ, otherwise the
            // first node's size, formatted by the file-size converter.
            PropertyItem sizeProperty = new PropertyItem()
            {
                ID = nameof(IFileSystemNode.Size),
                Name = nameof(IFileSystemNode.Size),
                IsEditable = false,
                Tag = fileSystemNodeIDs,
                ValueConverter = _pdes.Value.CreateFileSizePropertyValueConverter(true),

                Value =
                    fileSystemNodes.GroupBy(x => x.Size).Count() > 1
                        ? null
                        : (object)fileSystemNodes[0].Size
            };

            cancellationToken.ThrowIfCancellationRequested();

            PropertyItem checksumProperty = new PropertyItem()
            {
                ID = nameof(IFileSystemNode.Checksum),
                Name = nameof(IFileSystemNode.Checksum),

                Category = LocalizedStrings.FileSystemNodeFileContentPropertiesCategoryName,

                IsEditable = false,
                Tag = fileSystemNodeIDs,
                Value = fileSystemNodes.GroupBy(x => x.Checksum).Count() > 1 ? null : (object)fileSystemNodes[0].Checksum,

                Description = LocalizedStrings.FileSystemNodeChecksumPropertyDescription
            };

            cancellationToken.ThrowIfCancellationRequested();

            PropertyItem lastModificationTimePropertyItem = new PropertyItem()
            {
                ID = nameof(IFileSystemNode.LastModificationTimeUtc),
                Name = LocalizedStrings.FileSystemNodeLastModificationTimeUtcPropertyName,
                IsEditable = false,
                Tag = fileSystemNodeIDs,
                ValueConverter = _pdes.Value.CreateDateTimePropertyValueConverter(),

                Value =
                    fileSystemNodes.GroupBy(x => x.LastModificationTimeUtc).Count() > 1
                        ? null
                        : (object)fileSystemNodes[0].LastModificationTimeUtc
            };

            cancellationToken.ThrowIfCancellationRequested();

            PropertyItem contentTypeProperty = new PropertyItem()
            {
                ID = nameof(IAzureBlobFileSystemNode.ContentType),
                Name = LocalizedStrings.AzureBlobFileSystemNodeContentTypePropertyName,
                Category = LocalizedStrings.FileSystemNodeFileContentPropertiesCategoryName,

                IsEditable = true,
                Tag = fileSystemNodeIDs,
                Value = fileSystemNodes.GroupBy(x => x.ContentType).Count() > 1 ? null : (object)fileSystemNodes[0].ContentType,

                Description = _helperService.Value.GetContentTypePropertyDescription() + LocalizedStrings.AzureBlobFileSystemNodeContentTypePropertyDescription
            };

            // Saving passes every selected ID, so a new content type is written to all selected
            // blobs, not just the first.
            contentTypeProperty.ValueChanged += (s, e) =>
            {
                SaveChanges(fileSystemNodeIDs, ContentTypeChange, e.NewValue);
            };

            cancellationToken.ThrowIfCancellationRequested();

            PropertyItem cacheControlProperty = new PropertyItem()
            {
                ID = nameof(IAzureBlobFileSystemNode.CacheControl),
                Name = LocalizedStrings.AzureNodeCacheControlPropertyName,
                Category = LocalizedStrings.AzureCategoryName,
                IsEditable = true,
                Tag = fileSystemNodeIDs,
                Value = fileSystemNodes.GroupBy(x => x.CacheControl).Count() > 1 ? null : (object)fileSystemNodes[0].CacheControl,
                Description = _helperService.Value.GetCacheControlPropertyDescription()
            };

            cacheControlProperty.ValueChanged += (s, e) =>
            {
                // Cache-control edits are saved the same way, across the whole selection.
                SaveChanges(fileSystemNodeIDs, CacheControlChange, e.NewValue);
            };

            cancellationToken.ThrowIfCancellationRequested();

            PropertyItem typeProperty = new PropertyItem()
            {
                ID = nameof(IAzureBlobFileSystemNode.BlobType),
                Name = LocalizedStrings.AzureBlobEntityTypePropertyName,
                Category = LocalizedStrings.AzureCategoryName,
                IsEditable = false,
                Tag = fileSystemNodeIDs,
                Value = fileSystemNodes.GroupBy(x => x.BlobType).Count() > 1 ? null : (object)fileSystemNodes[0].BlobType,
                Description = LocalizedStrings.AzureBlobEntityTypePropertyDescription
            };

            cancellationToken.ThrowIfCancellationRequested();

            // Rows are added in this order, followed by the public link, the metadata row and the
            // optional CDN link.
            List<PropertyItem> propertyCollection = new List<PropertyItem>();

            propertyCollection.AddRange(new PropertyItem[]
            {
                nameProperty,
                lastModificationTimePropertyItem,
                sizeProperty,
                virtualPathProperty,
                contentTypeProperty,
                cacheControlProperty,
                checksumProperty,
                typeProperty
            });

            PropertyItem publicLinkProperty = new PropertyItem()
            {
                ID = LocalizedStrings.AzureBlobEntityPublicLinkPropertyName,
                Name = LocalizedStrings.AzureBlobEntityPublicLinkPropertyName,
                IsEditable = false,
                Tag = fileSystemNodeIDs
            };

            // A public link is requested only for a single selection. With several nodes the value
            // is null and no request is made.
            publicLinkProperty.Value = fileSystemNodeIDs.Length > 1
                ? null
                : await _publicLinkService.Value.GetPublicLinkAsync(new AzurePublicLinkRetrievalConfiguration()
                {
                    Mode = AzurePublicLinkRetrievalMode.PublicContainer,
                    Project = GetProject(),
                    FileSystemNodeID = fileSystemNodeIDs[0]
                }, cancellationToken).ConfigureAwait(false);
            propertyCollection.Add(publicLinkProperty);

            cancellationToken.ThrowIfCancellationRequested();

            propertyCollection.Add(sourcePathProperty);

            // The CDN link row exists only when the provider reports a CDN endpoint. It uses the
            // same request as the public link, with ConsiderCdn set.
            if (blobContainerProvider.HasCdnEndpoint)
            {
                PropertyItem cdnPublicLinkProperty = new PropertyItem()
                {
                    ID = CdnPublicLinkPropertyName,
                    Name = LocalizedStrings.AzureBlobEntityCdnPublicLinkPropertyName,
                    IsEditable = false,
                    Tag = fileSystemNodeIDs
                };

                cdnPublicLinkProperty.Value = fileSystemNodeIDs.Length > 1
                    ? null
                    : await _publicLinkService.Value.GetPublicLinkAsync(new AzurePublicLinkRetrievalConfiguration()
                    {
                        Mode = AzurePublicLinkRetrievalMode.PublicContainer,
                        Project = GetProject(),
                        FileSystemNodeID = fileSystemNodeIDs[0],
                        ConsiderCdn = true
                    }, cancellationToken);
                cdnPublicLinkProperty.Description = LocalizedStrings.AzureBlobEntityCdnPublicLinkPropertyDescription;
                propertyCollection.Add(cdnPublicLinkProperty);

                cancellationToken.ThrowIfCancellationRequested();
            }

            properties = propertyCollection.ToArray();
        }
        else if (fileSystemNodeIDs.Where(blobContainerProvider.IsContainerID).Count() == fileSystemNodeIDs.Length)
        {
            PropertyItem publicAccessLevelProperty = new PropertyItem()
            {
                ID = "PublicAccessLevel",
                Name = "Public access level",
                Category = LocalizedStrings.FileSystemNodeFileContentPropertiesCategoryName,
                IsEditable = true,
                Tag = fileSystemNodeIDs,

                ValueEditor = _pdes.Value.CreateEnumDropDownPropertyEditor<BlobContainerPublicAccessType>(() => AzureContainerBlobsNode.AllowedPublicAccessLevels),

                ValueConverter = new BlobAccessLevelConverter()
            };

            // The value is null when the selected containers have different access levels, so the
            // drop-down starts with no common value.
            publicAccessLevelProperty.Value = await GetPublicAccessLevel(blobContainerProvider, fileSystemNodeIDs, cancellationToken).ConfigureAwait(false);

            publicAccessLevelProperty.ValueChanged += (s, e) =>
            {
                // The chosen level is saved for every selected container.
                SaveChanges(fileSystemNodeIDs, PublicAccessChange, e.NewValue);
            };

            cancellationToken.ThrowIfCancellationRequested();

            PropertyItem corsRulesProperty = new PropertyItem()
            {
                ID = "cors",
                Name = "CORS",
                Category = LocalizedStrings.FileSystemNodeFileContentPropertiesCategoryName,
                IsEditable = true,
                ValueConverter = _pdes.Value.CreateMultipleEntriesPropertyValueConverter()
            };

            // The delegate lets the editor load CORS rules only when it needs them. The query is
            // keyed by the provider's service name rather than by container, so every selected
            // container shows the same rules.
            var corsRulesEditor = new CloudPropertyValueEditor(token => _corsService.Value.GetCorsAsync(GetProject(), blobContainerProvider.ServiceName, token));
            corsRulesEditor.SetProject(blobContainerProvider.Project);
            corsRulesEditor.SetDisplayName(blobContainerProvider.ServiceName);
            corsRulesProperty.ValueEditor = corsRulesEditor;
            corsRulesProperty.Description = _helperService.Value.GetCorsPropertyDescription() + LocalizedStrings.CorsPropertyDescriptionSuffix;

            _componentCompositionService.SatisfyImportsOnce(corsRulesProperty.ValueEditor);

            cancellationToken.ThrowIfCancellationRequested();

            // Container rows carry no size, checksum or link fields.
            properties = new PropertyItem[]
            {
                nameProperty,
                virtualPathProperty,
                sourcePathProperty,
                publicAccessLevelProperty,
                corsRulesProperty,
            };
        }
        else
        {
            // Mixed selections, such as a file together with a container, and anything else fall
            // back to just name and path.
            properties = new PropertyItem[]
            {
                nameProperty,
                virtualPathProperty
            };
        }

        var typeNames = fileSystemNodeIDs
            .Select(x => FileSystemNodeTypePropertyValueConverter.GetTypeName(x))
            .ToArray();

        // The type title is set only when every ID maps to the same type name. For example, two
        // files give that file type name, while a file and a container give null.
        string propertyEditorTypeTitle = (typeNames.GroupBy(x => x).Count() > 1) ? null : typeNames[0];

        // The Title comes from the name row. When that row's value is not a string, the as-cast
        // leaves Title null.
        return new PropertyEditorLoadingResult()
        {
            Properties = properties,
            Title = nameProperty.Value as string,
            TypeTitle = propertyEditorTypeTitle
        };
    }

    #endregion
}

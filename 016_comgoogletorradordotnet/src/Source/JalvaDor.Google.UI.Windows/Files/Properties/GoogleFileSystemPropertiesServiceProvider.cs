/*
 * Builds the property-grid items shown for one or more selected nodes of a Google Cloud Storage
 * file system in the current project. LoadPropertiesAsync resolves the requested IDs to nodes,
 * then picks a branch. If every node is a file, it shows size, time, HTTP header, ACL and
 * public-link items. If every node is a bucket, it shows storage class, location, permissions and
 * CORS items. Any other selection gets only name and path. Where the selected nodes differ, a
 * value collapses to null or to a "multiple values" text. The project must be set through
 * SetProject first, since each service lookup is keyed by it.
 */
#region Using Directives

using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.AccessControl;
using JalvaDor.Google.Contracts.Cors;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Contracts.PublicLink;
using JalvaDor.Windows.Contracts.Files.Properties;
using Gapotchenko.FX.Threading.Async;

#endregion

internal sealed partial class PropertyLoader : FileSystemPropertiesServiceProviderBase, IFileSystemPropertiesServiceProvider
{
    #region Composition

    /// <summary>
    /// Value editors below are created with new, so this service is used to fill their imports by
    /// hand. The Lazy imports create each service only when its Value is first read.
    /// </summary>
    [Import]
    private IComponentCompositionService CompositionService { get; set; }

    [Import]
    private Lazy<IPropertyEditorService> PropertyEditorService { get; set; }

    [Import]
    private Lazy<IGoogleFileSystemService> GoogleFileSystemService { get; set; }

    [Import]
    private Lazy<IGooglePublicLinkService> GooglePublicLinkService { get; set; }

    [Import]
    private Lazy<IGoogleAclService> GoogleAclService { get; set; }

    [Import]
    private Lazy<IFileSystemProviderHelperService> FileSystemProviderHelperService { get; set; }

    [Import]
    private Lazy<IFilePropertySavingUIService> FilePropertySavingUIService { get; set; }

    [Import]
    private Lazy<IGoogleCorsService> GoogleCorsService { get; set; }

    #endregion

    /// <summary>
    /// Assigned only through SetProject and passed to every service call, so it must be set before
    /// LoadPropertiesAsync runs.
    /// </summary>
    private IProject Project { get; set; }

    public async Task<PropertyEditorLoadingResult> LoadPropertiesAsync(string[] requestedIds, string correlationId, CancellationToken cancellationToken)
    {
        // A null or empty selection yields a null result rather than an empty one, so callers must
        // handle null.
        if (requestedIds == null || requestedIds.Length == 0)
            return null;

        var googleProvider = GoogleFileSystemService.Value.GetProvider(Project);
        var contextInfoProvider = GoogleFileSystemService.Value.GetContextInfoProvider(Project);

        // Node lookups run through AsyncBridge.RunAsynchronously with the caller's token. Select
        // keeps the input order, so fileSystemNodes[i] is the node for requestedIds[i], and index
        // 0 is used that way below.
        var fileSystemNodes = await AsyncBridge.RunAsynchronously(() => requestedIds.Select(x => googleProvider.GetNode(x)).ToArray(), cancellationToken).ConfigureAwait(false);

        cancellationToken.ThrowIfCancellationRequested();

        // The name can be edited only when exactly one node is selected and the context info
        // provider allows renames under its parent. With names "a.txt" and "b.txt" there are two
        // groups, so Value becomes Strings.MultipleValuesTitle.
        var titleProperty = new PropertyItem
        {
            ID = PredefinedPropertyItemCategories.Common.NAME_PROPERTY_ITEM,
            Name = PredefinedPropertyItemCategories.Common.NAME_PROPERTY_ITEM,
            IsEditable = fileSystemNodes.Length == 1 && contextInfoProvider.CanRename(googleProvider.GetParentNodeID(requestedIds[0])),
            Tag = requestedIds,
            Value = fileSystemNodes.GroupBy(x => x.Name).Count() > 1 ? Strings.MultipleValuesTitle : fileSystemNodes[0].Name
        };

        // ValidateNameValue and OnNameValueChanged run when the user edits the name. The selected
        // IDs travel with the item in Tag.
        titleProperty.ValidateValue += ValidateNameValue;
        titleProperty.ValueChanged += OnNameValueChanged;

        cancellationToken.ThrowIfCancellationRequested();

        // This item holds the read-only path. Its value is null whenever the selected nodes have
        // different paths.
        var title = new PropertyItem
        {
            ID = PredefinedPropertyItemCategories.Common.TITLE_PROPERTY_ITEM,
            Name = PredefinedPropertyItemCategories.Common.TITLE_PROPERTY_ITEM,
            IsEditable = false,
            Tag = requestedIds,
            Value = fileSystemNodes.GroupBy(x => x.Path).Count() > 1 ? null : fileSystemNodes[0].Path,
        };

        cancellationToken.ThrowIfCancellationRequested();

        // The detailed ACL editor is always built for the first ID. It is added to the result only
        // when a single file or a single bucket is selected.
        var aclPropertyItem = new PropertyItem
        {
            ID = PropertyItems.NAME_PROPERTY_ITEM,
            Name = PropertyItems.NAME_PROPERTY_ITEM,
            Category = PropertyItems.COMMON_CATEGORY,
            IsEditable = true,
            ValueConverter = PropertyEditorService.Value.CreateMultipleEntriesPropertyValueConverter(),
            ValueEditor = new GoogleAclPropertyEditor(requestedIds[0], googleProvider, false),
        };

        // The editor was created with new, so its imports are satisfied explicitly before it is
        // used.
        CompositionService.SatisfyImportsOnce(aclPropertyItem.ValueEditor);

        cancellationToken.ThrowIfCancellationRequested();

        PropertyItem[] properties1;
        // This branch is taken only when no node is a folder. For example, three files give 3 ==
        // 3. A mix of files and folders fails this test and goes on to the bucket check.
        if (fileSystemNodes.Count(x => !x.IsFolder) == fileSystemNodes.Length)
        {
            // Each file item below shows one value only when all selected nodes share it.
            // Otherwise the value is null.
            var size = new PropertyItem
            {
                ID = PredefinedPropertyItemCategories.FileSystem.SIZE_PROPERTY_ITEM,
                Name = PredefinedPropertyItemCategories.FileSystem.SIZE_PROPERTY_ITEM,
                IsEditable = false,
                Tag = requestedIds,
                ValueConverter = PropertyEditorService.Value.CreateFileSizePropertyValueConverter(true),
                Value = fileSystemNodes.GroupBy(x => x.Size).Count() > 1 ? null : fileSystemNodes[0].Size,
            };

            cancellationToken.ThrowIfCancellationRequested();

            var modified = new PropertyItem
            {
                ID = PredefinedPropertyItemCategories.FileSystem.MODIFIED_PROPERTY_ITEM,
                Name = PredefinedPropertyItemCategories.FileSystem.LAST_MODIFICATION_TIME_PROPERTY_ITEM,
                IsEditable = false,
                Tag = requestedIds,
                ValueConverter = PropertyEditorService.Value.CreateDateTimePropertyValueConverter(),
                Value = fileSystemNodes.GroupBy(x => x.LastModificationTimeUtc).Count() > 1 ? null : fileSystemNodes[0].LastModificationTimeUtc,
            };

            cancellationToken.ThrowIfCancellationRequested();

            // Content type is editable. Its description adds a Google Cloud Storage suffix to the
            // shared helper text.
            var contentType = new PropertyItem
            {
                ID = PredefinedPropertyItemCategories.FileSystem.ContentStream.CONTENT_TYPE_PROPERTY_ITEM,
                Name = StringTable.GetString(-2010399242),
                Category = PredefinedPropertyItemCategories.Http.CATEGORY,
                IsEditable = true,
                Tag = requestedIds,
                Value = fileSystemNodes.GroupBy(x => x.ContentType).Count() > 1 ? null : fileSystemNodes[0].ContentType,
                Description = FileSystemProviderHelperService.Value.GetContentTypePropertyDescription() + @" (Google Cloud Storage)",
            };

            // An edit creates one change entry per selected node, all carrying the same new value,
            // and hands them to the saving UI service. Nothing is written to storage in this
            // handler.
            contentType.ValueChanged += (_, e) =>
            {
                var node = fileSystemNodes.First();

                var savingService = FilePropertySavingUIService.Value;
                savingService.ShowSavingChangesUI(new FilePropertySavingChangesParameters { Project = Project, ServiceName = googleProvider.ServiceName, ChangeInfos = fileSystemNodes.Select(x => new FilePropertyChangeInfo { FileNodeID = x.ID, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.ContentType }).ToArray() });
            };

            cancellationToken.ThrowIfCancellationRequested();

            var cacheControl = new PropertyItem
            {
                ID = PropertyItems.CACHE_CONTROL_PROPERTY_ITEM,
                Name = StringTable.GetString(-2010399375),
                Category = StringTable.GetString(-2010399475),
                IsEditable = true,
                Tag = requestedIds,
                Value = fileSystemNodes.GroupBy(x => x.CacheControl).Count() > 1 ? null : fileSystemNodes[0].CacheControl,
                Description = FileSystemProviderHelperService.Value.GetCacheControlPropertyDescription()
            };

            // Cache control follows the same path as content type, but each change entry is tagged
            // as CacheControl.
            cacheControl.ValueChanged += (_, e) =>
            {
                var node = fileSystemNodes.First();

                var savingService = FilePropertySavingUIService.Value;
                savingService.ShowSavingChangesUI(new FilePropertySavingChangesParameters { Project = Project, ServiceName = googleProvider.ServiceName, ChangeInfos = fileSystemNodes.Select(x => new FilePropertyChangeInfo { FileNodeID = x.ID, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.CacheControl }).ToArray() });
            };

            cancellationToken.ThrowIfCancellationRequested();

            var eTag = new PropertyItem
            {
                ID = PropertyItems.ETAG_PROPERTY_ITEM,
                Name = PropertyItems.ETAG_PROPERTY_ITEM,
                Category = PredefinedPropertyItemCategories.Http.CATEGORY,
                IsEditable = false,
                Tag = requestedIds,
                Value = fileSystemNodes.GroupBy(x => x.ETag).Count() > 1 ? null : fileSystemNodes[0].ETag,
                Description = FileSystemProviderHelperService.Value.GetETagPropertyDescription()
            };

            cancellationToken.ThrowIfCancellationRequested();

            var properties = new System.Collections.Generic.List<PropertyItem>();
            // This array sets the display order of the file items. The ACL and public-link items
            // are appended after them.
            properties.AddRange(new[] { titleProperty, modified, size, title, contentType, cacheControl, eTag });

            // ACL

            if (requestedIds.Length == 1)
            {
                // The ACL is fetched only for a single file, so a multi-file selection gets no
                // visibility or detailed ACL item.
                var googleAcl = await GoogleAclService.Value.GetAclAsync(Project, requestedIds[0], false, cancellationToken: cancellationToken).ConfigureAwait(false);

                // This visibility item and the detailed editor item both hold the same googleAcl
                // object.
                var aclItem = new PropertyItem
                {
                    ID = PropertyItems.ACL_PROPERTY_ITEM,
                    Name = StringTable.GetString(-2010399439),
                    Category = PropertyItems.COMMON_CATEGORY,
                    IsEditable = true,
                    Tag = requestedIds,
                    Value = googleAcl,
                    ValueConverter = new AclVisibilityConverter(GoogleAclService.Value),
                    ValueEditor = new AclPublicReadEditor(GoogleAclService.Value, googleAcl),
                };

                properties.Add(aclItem);

                // When the detailed editor reports a change, the handler yields for 1 ms. Because
                // of ConfigureAwait(true) it resumes on the captured context. It then assigns the
                // same ACL object to the visibility item again.
                aclPropertyItem.Value = googleAcl;
                aclPropertyItem.ValueChanged += async delegate
                {
                    await Task.Delay(1).ConfigureAwait(true);
                    aclItem.Value = googleAcl;
                };
                properties.Add(aclPropertyItem);

                cancellationToken.ThrowIfCancellationRequested();
            }

            // Public Link

            var publicLink = new PropertyItem
            {
                ID = PropertyItems.PUBLIC_LINK_PROPERTY_ITEM,
                Name = PropertyItems.PUBLIC_LINK_PROPERTY_ITEM,
                IsEditable = false,
                Tag = requestedIds,
                Value = requestedIds.Length > 1 ? null : await GooglePublicLinkService.Value.GetPublicLinkAsync(new GooglePublicLinkRetrievalConfiguration { Mode = GooglePublicLinkRetrievalMode.Auto, Project = Project, FileSystemNodeID = requestedIds[0] }, cancellationToken).ConfigureAwait(false)
            };
            // The public link is requested in Auto mode only for a single selection. With several
            // IDs the value is null and the link service is never called.
            properties.Add(publicLink);

            cancellationToken.ThrowIfCancellationRequested();

            properties1 = properties.ToArray();
        }
        else if (requestedIds.Count(x => IsBucketNode(googleProvider, x)) == requestedIds.Length)
        {
            // This branch is reached only when IsBucketNode holds for every requested ID. Storage
            // class and location are shown as description text, and are null when the selected
            // buckets differ.
            var storageClass = new PropertyItem()
            {
                ID = PropertyItems.STORAGE_CLASS_PROPERTY_ITEM,
                Name = StringTable.GetString(-2010399535),
                Category = PredefinedPropertyItemCategories.GoogleCloudStorage.CATEGORY + @" (Google Cloud Storage)",
                IsEditable = false,
                Tag = requestedIds,
                Value = fileSystemNodes.GroupBy(x => x.BucketStorageClass).Count() > 1 ? null : fileSystemNodes[0].BucketStorageClass.Description,
            };

            cancellationToken.ThrowIfCancellationRequested();

            var bucketLocation = new PropertyItem()
            {
                ID = PropertyItems.BUCKET_LOCATION_TAG,
                Name = PropertyItems.BUCKET_LOCATION_TAG,
                Category = PredefinedPropertyItemCategories.GoogleCloudStorage.CATEGORY + @" (Google Cloud Storage)",
                IsEditable = false,
                Tag = requestedIds,
                Value = fileSystemNodes.GroupBy(x => x.BucketLocation).Count() > 1 ? null : fileSystemNodes[0].BucketLocation.Description,
            };

            cancellationToken.ThrowIfCancellationRequested();

            // When several buckets are selected, only name and path are returned, and the storage
            // class and location items built above are dropped.
            if (requestedIds.Length == 1)
            {
                var permissionsProperty = new PropertyItem
                {
                    ID = PropertyItems.PERMISSIONS_PROPERTY_ITEM,
                    Name = StringTable.GetString(-2010399489),
                    Category = PropertyItems.COMMON_CATEGORY,
                    IsEditable = true,
                    ValueConverter = PropertyEditorService.Value.CreateMultipleEntriesPropertyValueConverter(),
                    ValueEditor = new GoogleAclPropertyEditor(requestedIds[0], googleProvider, true),
                };

                cancellationToken.ThrowIfCancellationRequested();

                // The CORS rules are not loaded here. The delegate fetches them for the first ID
                // when the editor asks, using the token the editor supplies.
                var corsEditor = new CorsPropertyEditor(ct => AsyncBridge.RunAsynchronously(() => GoogleCorsService.Value.GetCorsAsync(googleProvider, requestedIds[0], ct), ct));
                corsEditor.SetProject(googleProvider.Project);
                corsEditor.SetCurrentValue(googleProvider.ServiceName);
                corsEditor.SetOriginalValue(requestedIds[0]);

                var corsProperty = new PropertyItem()
                {
                    ID = PropertyItems.CORS_PROPERTY_ITEM,
                    Name = PropertyItems.CORS_PROPERTY_ITEM_value,
                    Category = PropertyItems.COMMON_CATEGORY,
                    IsEditable = true,
                    ValueConverter = PropertyEditorService.Value.CreateMultipleEntriesPropertyValueConverter(),
                    ValueEditor = corsEditor,
                    Description = FileSystemProviderHelperService.Value.GetCorsPropertyDescription(),
                };

                cancellationToken.ThrowIfCancellationRequested();

                // Both editors were created with new, so their imports must be filled before the
                // grid uses them.
                CompositionService.SatisfyImportsOnce(permissionsProperty.ValueEditor);
                CompositionService.SatisfyImportsOnce(corsProperty.ValueEditor);

                // This is the display order for a single bucket. The shared ACL item is included
                // here without a value.
                properties1 = new[] { titleProperty, title, aclPropertyItem, permissionsProperty, corsProperty, storageClass, bucketLocation };
            }
            else
            {
                properties1 = new[] { titleProperty, title };
            }
        }
        else
        {
            // Folders and mixed selections, such as a folder with a file, get only name and path.
            properties1 = new[] { titleProperty, title };
        }

        // Each node is looked up again synchronously to read its type. TypeTitle is null when the
        // selected types differ.
        var typeTitle = requestedIds.Select(x => googleProvider.GetNode(x).Type).ToArray();

        var annotations = new Annotations();
        // The annotations carry the project and the ID array. The correlation ID is stored under
        // the type annotation key.
        annotations.SetAnnotation(PropertyItems.PROJECT_ANNOTATION_ID, Project);
        annotations.SetAnnotation(PropertyItems.NODE_ID_ANNOTATION_ID, requestedIds);
        annotations.SetAnnotation(PropertyItems.TYPE_ID_ANNOTATION_ID, correlationId);

        // Title is the name item's text, which for several differently named nodes is the
        // multiple-values text.
        return new PropertyEditorLoadingResult
        {
            Properties = properties1,
            Title = titleProperty.Value as string,
            TypeTitle = typeTitle.GroupBy(x => x).Count() > 1 ? null : typeTitle[0],
            Annotations = annotations
        };
    }

    public IProject GetProject()
    {
        return Project;
    }

    /// <summary>
    /// This must be called before LoadPropertiesAsync, because the stored project keys every
    /// provider and service lookup.
    /// </summary>
    public void SetProject(IProject value)
    {
        Project = value;
    }
}

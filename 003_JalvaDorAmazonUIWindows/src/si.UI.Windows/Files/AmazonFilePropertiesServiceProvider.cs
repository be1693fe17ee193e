/*
 * Builds the property-editor view for a selection of Amazon file system nodes, as a list of
 * property items plus a title and type title. LoadPropertiesAsync resolves each selected path to a
 * node. It then takes one of three branches: all files, all folders handled as buckets, or a mixed
 * selection. For each property it shows the value the nodes share, or an empty or "multiple"
 * marker when they differ. Editable properties get ValueChanged handlers that package one change
 * record per selected ID and pass them to the saving UI service, which applies the change. The
 * Project property must be set before loading, since every service call and change record uses it.
 */
using JalvaDor.Amazon.Contracts.BucketAccess;
using JalvaDor.Amazon.Contracts.BucketSettings;
using JalvaDor.Amazon.Contracts.Cors;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.PublicLink;
using JalvaDor.Amazon.Contracts.Versioning;
using JalvaDor.Common.Utilities;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Files.Properties;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.PropertyEditor.UI;
using JalvaDor.Windows.Contracts.Files.Properties;
using Gapotchenko.FX.Threading.Async;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Gets its services through MEF imports and uses the Project property as the context for every
/// lookup and cache invalidation.
/// </summary>
sealed class AmazonFilePropertiesServiceProvider : FileSystemPropertiesServiceProviderBase, IFileSystemPropertiesServiceProvider
{
    #region Dependencies

    /// <summary>
    /// Filled in by composition. Used to satisfy imports on the bucket policy and CORS editors,
    /// which are created here with new rather than by the container.
    /// </summary>
    [Import]
    IComponentCompositionService CompositionService = null;

    /// <summary>
    /// Lazy imports defer creating each service until its Value is first read, so a file-only
    /// selection never creates the bucket or CORS services.
    /// </summary>
    [Import]
    Lazy<IPropertyEditorService> PropertyEditorService;

    [Import]
    Lazy<IAmazonFileSystemService> FileSystemService;

    [Import]
    Lazy<IFilePropertySavingUIService> FilePropertySavingUIService;

    [Import]
    Lazy<IFileSystemProviderHelperService> FileSystemProviderHelperService;

    [Import]
    Lazy<IAmazonFileVersioningService> FileVersioningService;

    [Import]
    Lazy<IAmazonBucketAccessService> BucketAccessService;

    [Import]
    Lazy<IAmazonBucketSettingsService> BucketSettingsService;

    [Import]
    Lazy<IAmazonCorsService> CorsService;

    [Import]
    Lazy<IAmazonPublicLinkService> PublicLinkService;

    #endregion Dependencies

    /// <summary>
    /// Returns the access level shared by every node's bucket, or null when the nodes disagree.
    /// Requires a non-empty array, because First throws on an empty sequence; LoadPropertiesAsync
    /// only calls it after rejecting an empty selection.
    /// </summary>
    async Task<AmazonPublicBucketAccessLevel?> GetCommonBucketAccessLevelAsync(IAmazonFileSystemNode[] nodes, CancellationToken cancellationToken)
    {
        // ToList starts every lookup at once, so the buckets are queried concurrently rather than
        // one after another.
        var tasks = nodes
            .Select(x => BucketAccessService.Value.GetBucketAccessLevelAsync(Project, x, true, cancellationToken))
            .ToList();

        // If any lookup fails or is cancelled, WhenAll rethrows and the whole load fails with it.
        await Task.WhenAll(tasks).ConfigureAwait(false);

        // Every task has completed by this point, so reading Result returns immediately without
        // blocking.
        var accessLevels = tasks.Select(x => x.Result);
        // One group means all values are equal. For example, two buckets that both report the same
        // level give one group and that level, while two different levels give two groups and
        // null.
        return accessLevels.GroupBy(x => x).Count() > 1 ? (AmazonPublicBucketAccessLevel?)null : accessLevels.First();
    }

    /// <summary>
    /// Same concurrent pattern as the access-level helper, but keyed by bucket ID, and it reads the
    /// default storage class from each bucket's settings.
    /// </summary>
    async Task<AmazonStorageClass?> GetCommonBucketStorageClassAsync(string[] bucketIDs, CancellationToken cancellationToken)
    {
        var tasks = bucketIDs
            .Select(x => BucketSettingsService.Value.GetBucketSettingsAsync(Project, x, true, cancellationToken))
            .ToList();

        await Task.WhenAll(tasks).ConfigureAwait(false);

        // Each settings object is read only for its DefaultStorageClass; the encryption helper
        // below fetches the same settings again for its own field.
        var storageClasses = tasks.Select(x => x.Result.DefaultStorageClass);
        return storageClasses.GroupBy(x => x).Count() > 1 ? (AmazonStorageClass?)null : storageClasses.First();
    }

    /// <summary>
    /// Returns the default server-side encryption method shared by all buckets, or null when they
    /// differ. Like the helpers above, it needs at least one bucket ID.
    /// </summary>
    async Task<AmazonServerSideEncryptionMethod?> GetCommonBucketServerSideEncryptionMethodAsync(string[] bucketIDs, CancellationToken cancellationToken)
    {
        var tasks = bucketIDs
            .Select(x => BucketSettingsService.Value.GetBucketSettingsAsync(Project, x, true, cancellationToken))
            .ToList();

        await Task.WhenAll(tasks).ConfigureAwait(false);

        var encryptionMethods = tasks.Select(x => x.Result.DefaultServerSideEncryptionMethod);
        return encryptionMethods.GroupBy(x => x).Count() > 1 ? (AmazonServerSideEncryptionMethod?)null : encryptionMethods.First();
    }

    /// <summary>
    /// Set by the caller before LoadPropertiesAsync. Every provider lookup, service call and change
    /// record built here uses it.
    /// </summary>
    public IProject Project { get; set; }

    /// <summary>
    /// Selection entries are node paths or IDs accepted by GetNodeByAnyPath. The returned result
    /// lists properties for the branch chosen by whether the nodes are all files, all folders, or a
    /// mix.
    /// </summary>
    public async Task<PropertyEditorLoadingResult> LoadPropertiesAsync(string[] selection, string parameters, CancellationToken cancellationToken)
    {
        // An empty or null selection yields no result at all, which also guarantees the [0] and
        // First calls below have an element.
        if (selection == null || selection.Length == 0)
            return null;

        // The main provider resolves nodes. The context info provider answers only the rename
        // check for the name property.
        var provider = FileSystemService.Value.GetProvider(Project);
        var helperProvider = FileSystemService.Value.GetContextInfoProvider(Project);

        // Resolves every selection entry to its node through the given task bridge with the token;
        // the nodes keep the same order as the selection, so index 0 matches selection[0].
        var selectedFileNodes = await AsyncBridge.RunAsynchronously(() =>
            selection
            .Select(x => provider.GetNodeByAnyPath(x))
            .ToArray(), cancellationToken)
            .ConfigureAwait(false);

        // Checks between building steps stop the load as soon as it is cancelled, throwing
        // OperationCanceledException instead of returning a partial result.
        cancellationToken.ThrowIfCancellationRequested();

        var nameProperty = new PropertyItem
        {
            ID = BasicFileSystemPropertyNames.Name,
            Name = BasicFileSystemPropertyNames.Name
        };

        // Renaming is offered only for a single node that the context info provider allows to be
        // renamed; any multi-selection shows the name read-only.
        nameProperty.IsEditable = selectedFileNodes.Length == 1 && helperProvider.CanRename(selection[0]);
        nameProperty.Tag = selection;
        // Differing names show the multiple-values marker instead of an empty cell; for one node,
        // or nodes that share a name, the shared name is shown.
        nameProperty.Value = selectedFileNodes.GroupBy(x => x.Name).Count() > 1 ? QuotedText.Multiple : selectedFileNodes[0].Name;

        // An empty validation handler, so any entered name passes validation here.
        nameProperty.ValidateValue += (_, _) => { };

        // On edit, every selected ID gets a Name change carrying the new value, and all of them go
        // to the saving UI together.
        nameProperty.ValueChanged += (_, e) =>
        {
            FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
            {
                Project = Project,
                ChangeInfos = selection.Select(id => new FilePropertyChangeInfo { FileNodeID = id, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.Name })
                .ToArray()
            });
        };

        cancellationToken.ThrowIfCancellationRequested();

        var pathProperty = new PropertyItem
        {
            ID = BasicFileSystemPropertyNames.Path,
            Name = BasicFileSystemPropertyNames.Path,
            IsEditable = false,
            Tag = selection,
        };

        // When the nodes sit at different paths the cell is left null rather than showing the
        // first path.
        pathProperty.Value = selectedFileNodes.GroupBy(x => x.Path).Count() > 1 ? null : selectedFileNodes[0].Path;

        cancellationToken.ThrowIfCancellationRequested();

        // File branch: taken only when no selected node is a folder, which makes the file-only
        // properties such as size and content type meaningful for all of them.
        if (selectedFileNodes.Count(x => !x.IsFolder) == selectedFileNodes.Length)
        {
            var sizeProperty = new PropertyItem
            {
                ID = BasicFileSystemPropertyNames.Size,
                Name = BasicFileSystemPropertyNames.Size,
                IsEditable = false,
                Tag = selection,
                ValueConverter = PropertyEditorService.Value.CreateFileSizePropertyValueConverter(allowMultipleValue: true)
            };
            // Same shared-or-null rule as for the path. For example, files of 10 and 20 bytes give
            // two groups and a null size, and the converter created with allowMultipleValue can
            // display that.
            sizeProperty.Value = selectedFileNodes.GroupBy(x => x.Size).Count() > 1 ? null : selectedFileNodes[0].Size;

            cancellationToken.ThrowIfCancellationRequested();

            var lastModificationTimeProperty = new PropertyItem
            {
                ID = BasicFileSystemPropertyNames.LastModificationTime,
                Name = "Last modified",
                IsEditable = false,
                Tag = selection,
                ValueConverter = PropertyEditorService.Value.CreateDateTimePropertyValueConverter()
            };
            lastModificationTimeProperty.Value = selectedFileNodes.GroupBy(x => x.LastModificationTimeUtc).Count() > 1 ? null : selectedFileNodes[0].LastModificationTimeUtc;

            cancellationToken.ThrowIfCancellationRequested();

            var contentTypeProperty = new PropertyItem
            {
                ID = BasicFileSystemPropertyNames.ContentType,
                Name = BasicFileSystemPropertyNames.ContentType,
                Category = PropertyCategories.Internal,
                IsEditable = true,
                Tag = selection
            };
            contentTypeProperty.Value = selectedFileNodes.GroupBy(x => x.ContentType).Count() > 1 ? null : selectedFileNodes[0].ContentType;
            // The helper service supplies the standard description, and this appends a note on
            // what happens to the metadata key if the field is left empty.
            contentTypeProperty.Description = FileSystemProviderHelperService.Value.GetContentTypePropertyDescription() + "\n\nWARNING: this field cannot be empty and the associated metadata key will be deleted if it does happen.";
            contentTypeProperty.ValueChanged += (_, e) => FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
            {
                Project = Project,
                ChangeInfos = selection.Select(id => new FilePropertyChangeInfo { FileNodeID = id, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.ContentType })
                .ToArray()
            });

            cancellationToken.ThrowIfCancellationRequested();

            var etagProperty = new PropertyItem
            {
                ID = BasicFileSystemPropertyNames.ETag,
                Name = BasicFileSystemPropertyNames.ETag,
                Category = PropertyCategories.Internal,
                IsEditable = false,
                Tag = selection
            };
            etagProperty.Value = selectedFileNodes.GroupBy(x => x.ETag).Count() > 1 ? (string)null : selectedFileNodes[0].ETag;
            etagProperty.Description = FileSystemProviderHelperService.Value.GetETagPropertyDescription();

            cancellationToken.ThrowIfCancellationRequested();

            var publicLinkProperty = new PropertyItem
            {
                ID = AmazonFileSystemConstants.FilePropertyNames.PublicLink,
                Name = AmazonFileSystemConstants.FilePropertyNames.PublicLink,
                IsEditable = false,
                Tag = selection
            };

            // The public link is looked up only for a single file, and only from the internal
            // cache, so loading does not wait on a fresh link request; with several files it stays
            // null.
            var publicLink = selection.Length > 1 ? null : await PublicLinkService.Value.GetPublicLinkAsync(new AmazonPublicLinkRetrievalConfiguration()
            {
                Mode = AmazonPublicLinkRetrievalMode.FromInternalCacheOnly,
                Project = Project,
                FileSystemNodeID = selection[0]
            }, cancellationToken).ConfigureAwait(false);

            publicLinkProperty.Value = publicLink;

            cancellationToken.ThrowIfCancellationRequested();

            // The drop-down offers only Standard and ReducedRedundancy, while the converter turns
            // each enum value into its description text.
            var storageClassProperty = new PropertyItem
            {
                ID = AmazonFileSystemConstants.FilePropertyNames.StorageClass,
                Name = "Storage class",
                Category = PropertyCategories.BucketSettings,
                IsEditable = true,
                Tag = selection,
                ValueConverter = PropertyEditorService.Value.CreateEnumPropertyValueConverter((AmazonStorageClass x) => x.GetDescription()),
                ValueEditor = PropertyEditorService.Value.CreateEnumDropDownPropertyEditor(() => new AmazonStorageClass[] { AmazonStorageClass.Standard, AmazonStorageClass.ReducedRedundancy })
            };
            // The nullable cast makes both branches of the conditional the same type, so differing
            // storage classes yield null rather than a default enum value.
            storageClassProperty.Value = selectedFileNodes.GroupBy(x => x.StorageClass).Count() > 1 ? (AmazonStorageClass?)null : selectedFileNodes[0].StorageClass;
            storageClassProperty.ValueChanged += (_, e) => FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
            {
                Project = Project,
                ChangeInfos = selection.Select(id => new FilePropertyChangeInfo { FileNodeID = id, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.StorageClass })
                .ToArray()
            });

            cancellationToken.ThrowIfCancellationRequested();

            var serverSideEncryptionProperty = new PropertyItem
            {
                ID = AmazonFileSystemConstants.FilePropertyNames.ServerSideEncryption,
                Name = "Server-side encryption",
                Category = PropertyCategories.Internal,
                IsEditable = true,
                Tag = selection,
                ValueConverter = PropertyEditorService.Value.CreateEnumPropertyValueConverter((AmazonServerSideEncryptionMethod x) => x.GetDescription()),
                ValueEditor = PropertyEditorService.Value.CreateEnumDropDownPropertyEditor(() => new AmazonServerSideEncryptionMethod[] { AmazonServerSideEncryptionMethod.None, AmazonServerSideEncryptionMethod.Aes256, AmazonServerSideEncryptionMethod.AwsKms })
            };
            // Shows the encryption method shared by the files, or null; edits are sent as
            // ServerSideEncryption changes for every selected ID.
            serverSideEncryptionProperty.Value = selectedFileNodes.GroupBy(x => x.ServerSideEncryptionMethod).Count() > 1 ? (AmazonServerSideEncryptionMethod?)null : selectedFileNodes[0].ServerSideEncryptionMethod;
            serverSideEncryptionProperty.ValueChanged += (_, e) => FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
            {
                Project = Project,
                ChangeInfos = selection.Select(id => new FilePropertyChangeInfo { FileNodeID = id, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.ServerSideEncryption })
                .ToArray()
            });

            cancellationToken.ThrowIfCancellationRequested();

            // The file result lists these nine properties in this order. Title is set only when
            // the name value is a string. TypeTitle is null when the nodes have more than one type
            // description, and otherwise that single description.
            return new()
            {
                Properties = [nameProperty, lastModificationTimeProperty, sizeProperty, pathProperty, publicLinkProperty, contentTypeProperty, etagProperty, serverSideEncryptionProperty, storageClassProperty],
                Title = nameProperty.Value as string,
                TypeTitle = selection.Select(x => provider.GetNodeByAnyPath(x).TypeDescription).Distinct().Count() > 1 ? null : selectedFileNodes.Select(x => x.TypeDescription).Distinct().Single(),
            };
        }
        else if (selection.Count(x => provider.GetNodeByAnyPath(x).IsFolder) == selection.Length)
        {
            // Folder branch: each selection entry is used directly as a bucket ID. Clearing the
            // settings and versioning caches first makes the calls below, which pass true, work
            // from fresh data rather than cached entries.
            foreach (var bucketID in selection)
            {
                BucketSettingsService.Value.InvalidateSettingsCache(Project, bucketID);
                FileVersioningService.Value.InvalidateBucketVersioningCache(Project, bucketID);
            }

            cancellationToken.ThrowIfCancellationRequested();

            // Unlike the storage class editors, this drop-down lists every value of the
            // access-level enum.
            var bucketAccessLevelProperty = new PropertyItem
            {
                ID = AmazonFileSystemConstants.FilePropertyNames.BucketAccessLevel,
                Name = "Bucket access level",
                Category = PropertyCategories.Access,
                IsEditable = true,
                Tag = selection,
                ValueEditor = PropertyEditorService.Value.CreateEnumDropDownPropertyEditor(() => Enum.GetValues(typeof(AmazonPublicBucketAccessLevel)).Cast<AmazonPublicBucketAccessLevel>()),
                ValueConverter = PropertyEditorService.Value.CreateEnumPropertyValueConverter((AmazonPublicBucketAccessLevel x) => x.GetDescription())
            };
            // Resolved from the nodes, not the ID strings. It awaits every bucket's access level
            // and gets null when they differ.
            bucketAccessLevelProperty.Value = await GetCommonBucketAccessLevelAsync(selectedFileNodes, cancellationToken).ConfigureAwait(false);
            bucketAccessLevelProperty.ValueChanged += (_, e) => FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
            {
                Project = Project,
                ChangeInfos = selection.Select(id => new FilePropertyChangeInfo { FileNodeID = id, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.BucketAccessLevel })
                .ToArray()
            });

            cancellationToken.ThrowIfCancellationRequested();

            // Read-only. It shows the region description only when every node reports the same
            // bucket location.
            var bucketRegionOnServer = new PropertyItem
            {
                ID = "amazonBucketRegion",
                Name = "Bucket region",
                Category = PropertyCategories.BucketSettings,
                IsEditable = false,
                Tag = selection,
                Value = selectedFileNodes.GroupBy(x => x.BucketLocation).Count() > 1 ? null : selectedFileNodes[0].BucketLocation.Description
            };

            cancellationToken.ThrowIfCancellationRequested();

            // The Tag is a ProjectNodeSelection rather than the selection array. The two calls
            // after this initializer load it with the nodes and the project, so the policy editor
            // receives the full nodes.
            var bucketPolicy = new PropertyItem
            {
                ID = AmazonFileSystemConstants.BucketPropertyNames.Policy,
                Name = "Bucket policy",
                Category = PropertyCategories.Access,
                IsEditable = true,
                Tag = new ProjectNodeSelection(),
                Value = selectedFileNodes.GroupBy(x => x.BucketPolicy).Count() > 1 ? (string)null : selectedFileNodes[0].BucketPolicy,
                ValueConverter = new StringValueConverter(),
                ValueEditor = new BucketPolicyEditor()
            };
            ((ProjectNodeSelection)bucketPolicy.Tag).Nodes(selectedFileNodes);
            ((ProjectNodeSelection)bucketPolicy.Tag).Project(Project);
            // An empty or null policy string is passed on as null. The change is recorded as
            // PublicAccess, not as a policy-specific type.
            bucketPolicy.ValueChanged += (_, e) => FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
            {
                Project = Project,
                ChangeInfos = selection.Select(id => new FilePropertyChangeInfo { FileNodeID = id, NewValue = string.IsNullOrEmpty((string)e.NewValue) ? null : e.NewValue, ChangeType = FilePropertyChangeTypes.PublicAccess })
                .ToArray()
            });
            // The policy editor is created with new, so its own imports are filled here before it
            // is shown.
            CompositionService.SatisfyImportsOnce(bucketPolicy.ValueEditor);

            cancellationToken.ThrowIfCancellationRequested();

            var bucketStorageClassProperty = new PropertyItem
            {
                ID = AmazonFileSystemConstants.FilePropertyNames.BucketStorageClass,
                Name = "Storage class",
                Category = PropertyCategories.BucketSettings,
                IsEditable = true,
                Tag = selection,
                ValueConverter = PropertyEditorService.Value.CreateEnumPropertyValueConverter((AmazonStorageClass x) => x.GetDescription()),
                ValueEditor = PropertyEditorService.Value.CreateEnumDropDownPropertyEditor(() => new AmazonStorageClass[] { AmazonStorageClass.Standard, AmazonStorageClass.ReducedRedundancy })
            };
            // The bucket storage class comes from each bucket's settings, concurrently, through
            // the helper, and is null when the defaults differ.
            bucketStorageClassProperty.Value = await GetCommonBucketStorageClassAsync(selection, cancellationToken).ConfigureAwait(false);
            bucketStorageClassProperty.ValueChanged += (_, e) => FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
            {
                Project = Project,
                ChangeInfos = selection.Select(id => new FilePropertyChangeInfo { FileNodeID = id, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.BucketStorageClass })
                    .ToArray()
            });

            cancellationToken.ThrowIfCancellationRequested();

            var bucketServerSideEncryptionMethodProperty = new PropertyItem
            {
                ID = AmazonFileSystemConstants.FilePropertyNames.BucketServerSideEncryption,
                Name = "Server-side encryption",
                Category = PropertyCategories.Internal,
                IsEditable = true,
                Tag = selection,
                ValueConverter = PropertyEditorService.Value.CreateEnumPropertyValueConverter((AmazonServerSideEncryptionMethod x) => x.GetDescription()),
                ValueEditor = PropertyEditorService.Value.CreateEnumDropDownPropertyEditor(() => new AmazonServerSideEncryptionMethod[] { AmazonServerSideEncryptionMethod.None, AmazonServerSideEncryptionMethod.Aes256, AmazonServerSideEncryptionMethod.AwsKms })
            };
            // Same settings-based lookup for the default encryption method; differing defaults
            // give null.
            bucketServerSideEncryptionMethodProperty.Value = await GetCommonBucketServerSideEncryptionMethodAsync(selection, cancellationToken).ConfigureAwait(false);
            bucketServerSideEncryptionMethodProperty.ValueChanged += (_, e) => FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
            {
                Project = Project,
                ChangeInfos = selection.Select(id => new FilePropertyChangeInfo { FileNodeID = id, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.BucketServerSideEncryption })
                .ToArray()
            });

            cancellationToken.ThrowIfCancellationRequested();

            // If the nodes' versioning statuses differ the value is null. Otherwise the status is
            // read from the versioning service for the first node, after its cache was cleared
            // above.
            var bucketVersioningStatusProperty = new PropertyItem
            {
                ID = AmazonFileSystemConstants.FilePropertyNames.BucketVersioning,
                Name = "Versioning",
                Category = PropertyCategories.BucketSettings,
                IsEditable = true,
                Tag = selection,
                ValueConverter = PropertyEditorService.Value.CreateEnumPropertyValueConverter((AmazonBucketVersioningStatus x) => x.GetDescription()),
                Value = selectedFileNodes.GroupBy(x => x.BucketVersioning.Status).Count() > 1 ? (AmazonBucketVersioningStatus?)null : FileVersioningService.Value.GetBucketVersioning(Project, selectedFileNodes[0].ID, true).Status,
            };
            // The toggle editor starts from the value computed above, including null when the
            // statuses differ.
            bucketVersioningStatusProperty.ValueEditor = new ToggleButtonPropertyEditor(bucketVersioningStatusProperty.Value);
            // Each change record carries a versioning object rather than a bare status. After
            // sending the records, the handler sets the toggle editor to the new status so the
            // control shows the chosen state.
            bucketVersioningStatusProperty.ValueChanged += (_, e) =>
            {
                FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
                {
                    Project = Project,
                    ChangeInfos = selection.Select(id =>
                    {
                        var changeInfo = new FilePropertyChangeInfo
                        {
                            FileNodeID = id,
                            ChangeType = FilePropertyChangeTypes.BucketVersioning
                        };
                        // Finds the node whose ID equals the selection entry. First throws
                        // InvalidOperationException if no node's ID matches the string, so this
                        // relies on node IDs matching selection entries.
                        var bucketVersioning = selectedFileNodes.First(x => x.ID == id).BucketVersioning;
                        // Sets the new status on the versioning object taken from that node's
                        // BucketVersioning, then sends that object as the change value.
                        bucketVersioning.Status = (AmazonBucketVersioningStatus)e.NewValue;
                        changeInfo.NewValue = bucketVersioning;
                        return changeInfo;
                    }).ToArray()
                });
                ((ToggleButtonPropertyEditor)bucketVersioningStatusProperty.ValueEditor).Value = (AmazonBucketVersioningStatus)e.NewValue;
            };

            cancellationToken.ThrowIfCancellationRequested();

            // CORS stays null for multi-selections, so the result below is built from the
            // eight-item list without it.
            PropertyItem bucketCorsProperty = null;
            if (selection.Length == 1)
            {
                // The editor receives a delegate rather than the CORS data, so the fetch runs only
                // when the editor calls it with its own token. The bucket name comes from the
                // provider's object name for the single node.
                var corsEditor = new CorsPropertyEditor(ct => CorsService.Value.GetCorsAsync(provider.GetObjectName(selectedFileNodes[0].ID).BucketName, provider, ct));
                corsEditor.SetProject(provider.Project);
                corsEditor.SetCaption(provider.ServiceName);
                corsEditor.SetHelpText(selection[0]);

                bucketCorsProperty = new PropertyItem
                {
                    ID = AmazonFileSystemConstants.FilePropertyNames.BucketCors,
                    Name = "Bucket CORS",
                    Category = PropertyCategories.Access,
                    IsEditable = true,
                    ValueConverter = PropertyEditorService.Value.CreateMultipleEntriesPropertyValueConverter(),
                    ValueEditor = corsEditor,
                    Description = FileSystemProviderHelperService.Value.GetCorsPropertyDescription()
                };

                // Like the policy editor, the CORS editor is created with new and needs its
                // imports filled here.
                CompositionService.SatisfyImportsOnce(bucketCorsProperty.ValueEditor);

                cancellationToken.ThrowIfCancellationRequested();
            }

            // Both lists keep the same order, with CORS inserted after the bucket policy when it
            // exists.
            return new()
            {
                Properties = bucketCorsProperty == null ?
                    [nameProperty, pathProperty, bucketServerSideEncryptionMethodProperty, bucketAccessLevelProperty, bucketPolicy, bucketVersioningStatusProperty, bucketStorageClassProperty, bucketRegionOnServer] :
                    [nameProperty, pathProperty, bucketServerSideEncryptionMethodProperty, bucketAccessLevelProperty, bucketPolicy, bucketCorsProperty, bucketVersioningStatusProperty, bucketStorageClassProperty, bucketRegionOnServer],
                Title = nameProperty.Value as string,
                TypeTitle = selection.Select(x => provider.GetNodeByAnyPath(x).TypeDescription).Distinct().Count() > 1 ? null : selectedFileNodes.Select(x => x.TypeDescription).Distinct().Single(),
            };
        }

        // Mixed selection of files and folders: only name and path apply to both. TypeTitle uses
        // the first node's type description when all entries share one.
        return new()
        {
            Properties = [nameProperty, pathProperty],
            Title = nameProperty.Value as string,
            TypeTitle = selection.Select(x => provider.GetNodeByAnyPath(x).TypeDescription).Distinct().Count() > 1 ? null : provider.GetNodeByAnyPath(selection.First()).TypeDescription
        };
    }
}

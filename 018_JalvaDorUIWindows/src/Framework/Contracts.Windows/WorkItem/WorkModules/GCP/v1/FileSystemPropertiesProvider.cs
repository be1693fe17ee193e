/*
 * Builds the property-editor rows for one or more selected local file-system entries.
 * LoadPropertiesAsync runs the synchronous LoadProperties as a task. LoadProperties resolves each
 * path to a node through the imported local file-system service, then builds name, path, size and
 * modification-time items. Where the selected nodes differ in a field, that item shows a resource
 * string or null instead of a value. Which items are returned depends on whether any selected node
 * sits directly under the provider's root.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Windows.Contracts.Files.Properties;
using Gapotchenko.FX.Threading.Async;

internal sealed class FileSystemPropertiesProvider : FileSystemPropertiesServiceProviderBase, JalvaDor.Contracts.Files.FileSystem.UI.Properties.IFileSystemPropertiesServiceProvider
{
    [Import]
    private ILocalFileSystemService localFileSystemService;
    [Import]
    private IPropertyEditorService propertyEditorService;
    public FileSystemPropertiesProvider()
    {
    }
    /// <summary>
    /// Wraps LoadProperties in a task via AsyncBridge, passing the same token so the work can be
    /// cancelled both before it starts and between steps.
    /// </summary>
    public System.Threading.Tasks.Task<JalvaDor.Contracts.PropertyEditor.PropertyEditorLoadingResult> LoadPropertiesAsync(string[] path, string paneID, System.Threading.CancellationToken cancellationToken)
    {
        return Gapotchenko.FX.Threading.Async.AsyncBridge.RunAsynchronously(() => this.LoadProperties(path, paneID, cancellationToken), cancellationToken);
    }
    private PropertyEditorLoadingResult LoadProperties(string[] path, string paneID, System.Threading.CancellationToken cancellationToken)
    {
        // An empty or missing selection yields null rather than an empty result, so every later
        // `enodes[0]` access is on a non-empty array.
        if (path == null || path.Length == 0)
        {
            return null;
        }

        try
        {
            var provider = localFileSystemService.GetProvider();
            var ecip = localFileSystemService.GetContextInfoProvider();

            // Only name, path, size and modification time are requested, because those are the
            // only node fields read below.
            var enodes = path.Select(x => provider.GetNodeByID(x, FileSystemNodeProperties.Name | FileSystemNodeProperties.Path | FileSystemNodeProperties.Size | FileSystemNodeProperties.LastModificationTimeUtc, LocalFileSystemNodeProperties.None)).ToArray();

            // Cancellation is checked between item builds, so a cancelled load throws here and the
            // catch below turns it into a null result.
            cancellationToken.ThrowIfCancellationRequested();

            // The name is editable only for a single selection the context provider allows to
            // rename. With two nodes named "a" and "b", GroupBy gives 2 groups, so the value
            // becomes a resource string instead of a name.
            PropertyItem eStringItem = new PropertyItem()
            {
                ID = ResourceStrings.GetString(1711088315),
                Name = ResourceStrings.GetString(1711088315),
                IsEditable = enodes.Length == 1 && ecip.CanRename(path[0]),
                Tag = path,
                Value = enodes.GroupBy(x => x.Name).Count() > 1 ? ResourceStrings.GetString(1711089111) : enodes[0].Name
            };
            eStringItem.ValidateValue += (sender, e) =>
            {
            };
            eStringItem.ValueChanged += (sender, e) =>
            {
            };

            cancellationToken.ThrowIfCancellationRequested();
            // Mixed parent paths give a null value rather than a placeholder string.
            PropertyItem epathItem = new PropertyItem()
            {
                ID = ResourceStrings.GetString(1711089150),
                Name = ResourceStrings.GetString(1711089150),
                IsEditable = false,
                Tag = path,
                Value = enodes.GroupBy(x => x.Path).Count() > 1 ? null : enodes[0].Path
            };

            cancellationToken.ThrowIfCancellationRequested();
            // The size shows only when all nodes share one size: sizes 10 and 10 give one group
            // and a value of 10, while 10 and 20 give null.
            PropertyItem esizeItem = new PropertyItem()
            {
                ID = ResourceStrings.GetString(1711088369),
                Name = ResourceStrings.GetString(1711088369),
                IsEditable = false,
                Tag = path,
                Value = enodes.GroupBy(x => x.Size).Count() <= 1 ? enodes[0].Size : (long?)null,
                ValueConverter = propertyEditorService.CreateFileSizePropertyValueConverter(true)
            };

            cancellationToken.ThrowIfCancellationRequested();
            // ID and display name come from different resource strings, unlike the other items.
            PropertyItem emtimeItem = new PropertyItem()
            {
                ID = ResourceStrings.GetString(1711088308),
                Name = ResourceStrings.GetString(1711089035),
                IsEditable = false,
                Tag = path,
                Value = enodes.GroupBy(x => x.LastModificationTimeUtc).Count() <= 1 ? enodes[0].LastModificationTimeUtc : (DateTime?)null,
                ValueConverter = propertyEditorService.CreateDateTimePropertyValueConverter()
            };

            cancellationToken.ThrowIfCancellationRequested();
            // If any selected node's parent is the root, all four items are shown, in the order
            // name, time, size, path.
            var erootNode = enodes.FirstOrDefault(x => provider.GetParentNodeID(x.ID) == provider.RootNodeID);
            PropertyItem[] eProperties;

            if (erootNode != null)
            {
                eProperties = new[] { eStringItem, emtimeItem, esizeItem, epathItem };
            }
            else
            {
                // Otherwise size is left out, and the time item is kept only when the nodes agree
                // on it, since a mixed time is null.
                var epropertyList = new System.Collections.Generic.List<PropertyItem>();

                epropertyList.Add(eStringItem);
                if (emtimeItem.Value != null)
                {
                    epropertyList.Add(emtimeItem);
                }
                epropertyList.Add(epathItem);

                eProperties = epropertyList.ToArray();
            }

            // The type title is shared only when every path gives the same title; otherwise it is
            // null.
            string[] etypeTitles = path.Select(x => GetTypeTitle(x)).ToArray();
            string etypeTitle = etypeTitles.GroupBy(x => x).Count() > 1 ? null : etypeTitles[0];

            return new PropertyEditorLoadingResult()
            {
                Properties = eProperties,
                Title = eStringItem.Value as string,
                TypeTitle = etypeTitle
            };
        }
        catch
        {
            // Any failure, cancellation included, is reported to the caller as a null result.
            return null;
        }
    }
}

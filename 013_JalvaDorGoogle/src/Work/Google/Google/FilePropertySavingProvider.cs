/*
 * Applies a batch of property changes to storage nodes of the project last passed to SetProject,
 * so SetProject must be called before SaveChangesAsync. Changes are handled one at a time, in
 * array order, and each is dispatched by its change type. Content type and cache control are
 * written onto the server object's properties, ACL changes go to the ACL service, and CORS changes
 * go to the CORS service. Progress is reported after each change, and any exception stops the
 * batch while earlier changes stay applied.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.Security;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Contracts.AccessControl;
using JalvaDor.Google.Contracts.Cors;
using JalvaDor.Google.Contracts.FileSystem;

internal sealed class FilePropertySavingProvider : IFilePropertySavingProvider
{
    [Import]
    private Lazy<IGoogleFileSystemService> fileSystemService;

    [Import]
    private Lazy<IGoogleAclService> aclService;

    [Import]
    private Lazy<IGoogleCorsService> corsService;

    /// <summary>
    /// The selected file system node project.
    /// </summary>
    private IProject project;

    /// <summary>
    /// Gets the selected file system node project.
    /// </summary>
    public IProject GetProject() => project;

    public void SetProject(IProject value)
    {
        project = value;
    }

    public async System.Threading.Tasks.Task SaveChangesAsync(FilePropertyChangeInfo[] changes, Action<FilePropertySavingChangesProgressInfo> progressCallback, CancellationToken cancellationToken = default)
    {
        if (changes == null) throw new ArgumentNullException(nameof(changes));

        // The provider is chosen from the project stored by SetProject.
        var provider = fileSystemService.Value.GetProvider(GetProject());

        // This counts changes, not distinct files, so a file with two changes counts twice: three
        // changes report 1/3, 2/3 and 3/3.
        var processedFiles = 0;
        foreach (var c in changes)
        {
            switch (c.ChangeType)
            {
                case FilePropertyChangeTypes.ContentType:
                    {
                        // Only file nodes are accepted here; any other node type throws before the
                        // server is contacted.
                        if (provider.GetNodeByID(c.FileNodeID, FileSystemNodeProperties.Type).NodeType != FileSystemNodeType.File) throw new Exception();

                        // The current object is fetched from the server so that only ContentType
                        // changes before SetPropertiesAsync writes the properties back.
                        var obj = await provider.GetObjectReferenceFromServerAsync(c.FileNodeID, cancellationToken).ConfigureAwait(false);

                        // `as` yields null when NewValue is not a string.
                        obj.Properties.ContentType = (c.NewValue as string);
                        await obj.SetPropertiesAsync(cancellationToken).ConfigureAwait(false);
                    }
                    break;
                case SecurityPropertyChangeInfo.SECURITY_CHANGE_RECURSIVE_ACL_ADD:
                    // Add and replace differ only in this flag, which is true for replace.
                    await aclService.Value.SetAclAsync(provider.Project, c.FileNodeID, (GoogleAcl)c.NewValue, false, cancellationToken).ConfigureAwait(false);
                    break;
                case SecurityPropertyChangeInfo.SECURITY_CHANGE_RECURSIVE_ACL_REPLACE:
                    await aclService.Value.SetAclAsync(provider.Project, c.FileNodeID, (GoogleAcl)c.NewValue, true, cancellationToken).ConfigureAwait(false);
                    break;
                // The guard compares the change type with a resource string.
                case string corsChange when corsChange == ResourceStrings.ml(-421969588):
                    await corsService.Value.SetCorsAsync(provider, c.FileNodeID, (CorsConfiguration)c.NewValue, cancellationToken).ConfigureAwait(false);
                    break;
                case FilePropertyChangeTypes.CacheControl:
                    {
                        if (provider.GetNodeByID(c.FileNodeID, FileSystemNodeProperties.Type).NodeType != FileSystemNodeType.File) throw new Exception();

                        var obj = await provider.GetObjectReferenceFromServerAsync(c.FileNodeID, cancellationToken).ConfigureAwait(false);

                        // Unlike the content type case, a non-string value throws
                        // InvalidCastException here.
                        obj.Properties.CacheControl = (string)c.NewValue;
                        await obj.SetPropertiesAsync(cancellationToken).ConfigureAwait(false);
                    }
                    break;
                // An unrecognised change type throws and ends the loop.
                default:
                    throw new Exception();
            }
            processedFiles++;

            // A null callback is skipped.
            progressCallback?.Invoke(new FilePropertySavingChangesProgressInfo() { TotalFiles = changes.Length, ProcessedFiles = processedFiles });
        }
    }
}

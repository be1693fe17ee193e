/*
 * Tells whether a project is an FTP project and checks that its FTP location can be reached.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;

using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Ftp.Contracts.FileSystem;

using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Files.FileSystem.Provider;

[Export(typeof(IFtpConnectionService))]
internal sealed class FtpConnectionService : IFtpConnectionService
{
    #region Connection

    public bool IsProjectValid(IProject project)
    {
        // A missing property makes Equals return false, and the provider ID is matched ignoring
        // case.
        string providerID = project.GetProperty(CloudProperties.CloudProviderID);
        return Strings.FtpProviderID.Equals(providerID, StringComparison.OrdinalIgnoreCase);
    }

    public void Test(IProject project)
    {
        var provider = FtpFileSystemService.Value.GetProvider(project);
        // Fetching at most the first root child is enough to exercise the connection. Any failure
        // reaches the caller as an exception.
        provider.GetChildNodes(provider.RootNodeID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.ID).FirstOrDefault();
    }

    [Import]
    private Lazy<IFtpFileSystemService> FtpFileSystemService { get; set; }

    #endregion
}

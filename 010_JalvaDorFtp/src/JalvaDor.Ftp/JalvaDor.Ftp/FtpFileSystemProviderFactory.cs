/*
 * Offers the FTP cloud UI provider for solution items that are FTP projects, and is found through
 * MEF under the given project type.
 */
using System.ComponentModel.Composition;

using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Ftp.Contracts.Connection;

[ExportMetadata("ProjectType", "JalvaDor.Ftp.Project")]
[Export(typeof(ICloudUIProviderFactory))]
internal sealed class FtpCloudUIProviderFactory : CloudUIProviderFactoryBase
{
    protected override bool IsProjectSupported(ISolutionItem solutionItem)
    {
        IProject project = solutionItem as IProject;
        if (project == null)
            return false;

        return FtpConnectionService.IsProjectValid(project);
    }
	
	/// <summary>
	/// An item that is not an IProject yields a provider whose Project is null.
	/// </summary>
	protected override ICloudUIProvider CreateFileSystemProvider(ISolutionItem solutionItem)
    {
        return new FileSystemProvider { Project = solutionItem as IProject };
    }

    [Import]
    IFtpConnectionService FtpConnectionService { get; set; }
}

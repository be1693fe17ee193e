/*
 * Exports, through MEF, a factory that offers cloud UI providers only for solution items that are
 * projects accepted by the imported Azure connection service. For each accepted item it builds an
 * AzureStorageCloudProvider bound to that item.
 */
using System.ComponentModel.Composition;

using JalvaDor.Azure.Contracts.Connection;

using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Projects;

[Export( typeof( ICloudUIProviderFactory ) )]
[ExportMetadata( "ProjectType", "5B130074-52DF-477D-B72E-9135B359E9E2" )]
internal sealed class AzureCloudUIProviderFactory : CloudUIProviderFactoryBase
{
	// Connection
	[Import]
	IAzureConnectionService _connectionService;

	//

	protected override bool IsItemSupported( ISolutionItem project )
	{
		IProject prj = project as IProject;
		// Items that are not IProject are rejected before the connection service is asked, so the
		// service only ever receives projects.
		if ( prj == null )
			return false;

		//

		return _connectionService.IsProjectValid( prj );
	}

	protected override ICloudUIProvider CreateProvider( ISolutionItem project )
	{
		AzureStorageCloudProvider uiProvider = new AzureStorageCloudProvider();
		uiProvider.SetSolutionItem( project );

		return uiProvider;
	}
}

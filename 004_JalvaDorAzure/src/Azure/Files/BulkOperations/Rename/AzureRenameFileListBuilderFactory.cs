/*
 * Creates an Azure rename file-list builder when the parameters name a valid Azure project, and
 * returns false with a null builder otherwise. The parameters' ServiceName chooses whether the
 * work is a bulk-operations rename or a prepared rename list. Either way the async call is wrapped
 * in an AsyncRenameFileListBuilder whose own confirmation callback is passed along. The helper and
 * then the builder get their imports satisfied before Parameters is set.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations.Rename;

[Export( typeof( IRenameFileListBuilderFactory ) )]
sealed class RenameFileListBuilderFactory : IRenameFileListBuilderFactory
{
	[Import]
	private IComponentCompositionService _ComponentCompositionService;
	[Import]
	private IAzureConnectionService _AzureConnectionService;

	public bool TryGetBuilder( RenameFileListBuilderParameters parameters, out IRenameFileListBuilder builder )
	{
		builder = null;
		if ( !AreParametersSupported( parameters ) )
			return false;

		// Declared before the lambdas are built so they can capture the variable; each lambda
		// reads asyncbuilder when it runs, by which point it holds the constructed builder.
		AsyncRenameFileListBuilder asyncbuilder = null;

		if ( parameters.ServiceName == StringLookup.GetString(988786369) ) {
			var renamer = new FileBulkOperationsRenamer();

			_ComponentCompositionService.SatisfyImportsOnce( renamer );

			asyncbuilder = new AsyncRenameFileListBuilder( ct => renamer.RenameAsync( parameters, asyncbuilder.InvokeConfirmationRequired, ct ) );
			builder = asyncbuilder;
		} else {
			var renameService = new RenameFileListBuilderService();

			_ComponentCompositionService.SatisfyImportsOnce( renameService );

			asyncbuilder = new AsyncRenameFileListBuilder( ct => renameService.PrepareRenameAsync( parameters, asyncbuilder.InvokeConfirmationRequired, ct ) );
			builder = asyncbuilder; }

		// The builder gets its imports only after the branch has built it, and before its
		// Parameters are set.
		_ComponentCompositionService.SatisfyImportsOnce( builder );
		builder.Parameters = parameters;

		return true;
	}

	public bool AreParametersSupported( RenameFileListBuilderParameters parameters )
	{
		if ( parameters == null )
			return false;

		// Support depends only on whether the connection service accepts the project.
		return _AzureConnectionService.IsProjectValid( parameters.Project );
	}
}

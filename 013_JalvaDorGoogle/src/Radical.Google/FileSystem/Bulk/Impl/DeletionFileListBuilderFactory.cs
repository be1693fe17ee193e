/*
 * A MEF-exported factory that builds deletion file lists for parameters whose project is valid for
 * the Google connection. It composes a DeletionFileListBuilder, wraps its asynchronous build in an
 * AsyncDeletionFileListBuilder, composes that wrapper too, and attaches the parameters to it.
 */
using System.ComponentModel.Composition;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;

using JalvaDor.Google.Client.Storage.Data;

using JalvaDor.Google.Contracts.Connection;

[Export(typeof(IDeletionFileListBuilderFactory))]
sealed class DeletionFileListBuilderFactory :
	IDeletionFileListBuilderFactory
{
	[Import]
	IComponentCompositionService m_CompositionService;

	[Import]
	IGoogleConnectionService m_GoogleConnectionService;

	public bool TryGetBuilder(DeletionFileListBuilderParameters parameters, out IDeletionFileListBuilder builder)
	{
		builder = null;

		if (!AreParametersSupported(parameters))
			return false;

		var operationsService = new DeletionFileListBuilder();
		// Imports must be satisfied here, because the lambda below calls the builder later and
		// would find them unset.
		m_CompositionService.SatisfyImportsOnce(operationsService);

		// Nothing is built at this point; the wrapper calls the lambda with its cancellation
		// token, which uses the captured parameters.
		builder = new AsyncDeletionFileListBuilder(
			ct => operationsService.BuildDeletionFileListAsync(parameters, ct));

		m_CompositionService.SatisfyImportsOnce(builder);

		builder.Parameters = parameters;

		return true;
	}

	public bool AreParametersSupported(DeletionFileListBuilderParameters parameters)
	{
		// With null parameters TryGetBuilder returns false and leaves the builder null.
		if (parameters == null)
			return false;

		return m_GoogleConnectionService.IsProjectValid(parameters.Project);
	}
}

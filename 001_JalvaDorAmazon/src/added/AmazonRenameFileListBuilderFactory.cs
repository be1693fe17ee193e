// Missing from the first commit: the factory that gives a rename on S3 its plan (nothing did; AmazonBulkRenamer,
// which annotates the host's default plan, stays out: nothing calls it). It hands out the host's default rename plan,
// whose moves the provider's copy and delete agents carry out.
using System;
using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Rename;

[Export(typeof(IRenameFileListBuilderFactory))]
internal sealed class AmazonRenameFileListBuilderFactory : IRenameFileListBuilderFactory
{
	[Import]
	private Lazy<IFileBulkOperationsService> fileBulkOperationsService = null;

	[Import]
	private IAmazonConnectionService connectionService = null;

	public bool TryGetBuilder(RenameFileListBuilderParameters parameters, out IRenameFileListBuilder builder)
	{
		builder = AreParametersSupported(parameters) ? fileBulkOperationsService.Value.GetDefaultRenameFileListBuilder(parameters) : null;
		return builder != null;
	}

	public bool AreParametersSupported(RenameFileListBuilderParameters parameters) =>
		parameters != null && connectionService.IsProjectValid(parameters.Project);
}

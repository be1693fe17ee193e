/*
 * A MEF-exported factory that handles copy-or-move bulk operations where the source or target
 * project is valid for the Google connection. It adds multipart-upload annotations to the
 * parameters and then returns the bulk operations service's default builder for them.
 */
using System;
using System.ComponentModel.Composition;

using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;

using JalvaDor.Google.Client.Storage.Data;

using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Contracts.Connection;

[Export(typeof(IUniformCopyOrMoveFileListBuilderFactory))]
sealed class UniformCopyOrMoveFileListBuilderFactory :
	IUniformCopyOrMoveFileListBuilderFactory
{
	/// <summary>
	/// Lazy means the service is resolved only when a builder is actually requested.
	/// </summary>
	[Import]
	Lazy<IFileBulkOperationsService> m_BulkOperationsService;

	[Import]
	IGoogleConnectionService m_GoogleConnectionService;

	public int Priority
	{
		get { return 10; }
	}

	public bool TryGetBuilder(UniformBulkCopyOrMoveParameters parameters, out IUniformCopyOrMoveFileListBuilder builder)
	{
		builder = null;

		if (!AreParametersSupported(parameters))
			return false;

		// Extra annotations
		parameters.Annotations["UseMultipartUpload"] = null;
		// The value is 20 * 1024 = 20480, stored as a long.
		parameters.Annotations["MultipartUploadPartSize"] = 20 * 1024L;

		// The annotations are written before this call, so the default builder receives them
		// through the same parameters object.
		builder = m_BulkOperationsService.Value.GetDefaultUniformCopyOrMoveFileListBuilder(parameters);

		return true;
	}

	public bool AreParametersSupported(UniformBulkCopyOrMoveParameters parameters)
	{
		if (parameters == null ||
			parameters.OperationType != UniformBulkOperationType.CopyOrMove)
			return false;

		// One valid side is enough for the operation to be accepted.
		return m_GoogleConnectionService.IsProjectValid(parameters.SourceProject) ||
			m_GoogleConnectionService.IsProjectValid(parameters.TargetProject);
	}
}

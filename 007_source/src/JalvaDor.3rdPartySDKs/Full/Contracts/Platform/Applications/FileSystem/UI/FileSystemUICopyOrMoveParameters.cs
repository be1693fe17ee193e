/*
 * Bundles the inputs for a copy or move that starts from a file system UI source: dictionaries
 * keyed by source ID that hold new names and sizes, an operation type, and a flag to skip the
 * dialog. Every member is a plain settable property with only the language's defaults, so both
 * dictionaries start null and the flag starts false.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Files.FileSystem.UI
{
	public class FileSystemUICopyOrMoveParameters
	{
		private IFileSystemUI _source;
		private IDictionary<string, string> _newNodeNamesBySourceID;
		/// <summary>
		/// Sizes are nullable, so a source ID can map to null instead of a number.
		/// </summary>
		private IDictionary<string, long?> _nodeSizesBySourceID;
		private BulkOperations.UniformCopyOrMove.UniformBulkOperationType _operationType;
		private bool _startWithoutDialog;
		public FileSystemUICopyOrMoveParameters()
		{
		}
		public IFileSystemUI Source
		{
			get { return _source; }
			set { _source = value; }
		}
		public IDictionary<string, string> NewNodeNamesBySourceID
		{
			get { return _newNodeNamesBySourceID; }
			set { _newNodeNamesBySourceID = value; }
		}
		public IDictionary<string, long?> NodeSizesBySourceID
		{
			get { return _nodeSizesBySourceID; }
			set { _nodeSizesBySourceID = value; }
		}
		public JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove.UniformBulkOperationType OperationType
		{
			get { return _operationType; }
			set { _operationType = value; }
		}
		public bool StartWithoutDialog
		{
			get { return _startWithoutDialog; }
			set { _startWithoutDialog = value; }
		}
	}
}

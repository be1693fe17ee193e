/*
 * Parameters for a copy or move started from a file system UI: the source, the operation type,
 * whether to skip the dialog, and new names keyed by source node ID.
 */
using System.Collections.Generic;

using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;

namespace JalvaDor.Contracts.FileSystem.UI
{
	public class FileSystemUICopyOrMoveParameters
	{
		public FileSystemUICopyOrMoveParameters()
		{
			// Created empty here; the property has no setter, so callers fill this dictionary
			// rather than replace it.
			this.NewNodeNamesBySourceID = new Dictionary<string, string>();
		}

		public IFileSystemUI Source { get; set; }
		public IDictionary<string, string> NewNodeNamesBySourceID { get; }
		public UniformBulkOperationType OperationType { get; set; }
		public bool StartWithoutDialog { get; set; }
	}
}

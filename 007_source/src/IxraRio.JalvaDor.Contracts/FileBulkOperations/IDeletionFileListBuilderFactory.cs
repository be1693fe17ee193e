/*
 * Checks whether deletion parameters are supported and, through the try-pattern, returns a
 * matching builder.
 */
using System;
using JalvaDor.Contracts.FileBulkOperations;

namespace JalvaDor.Contracts.FileBulkOperations
{
    public interface IDeletionFileListBuilderFactory
    {
        bool TryGetBuilder(DeletionFileListBuilderParameters parameters, out IDeletionFileListBuilder agent);
        /// <summary>
        /// Lets callers test parameters without obtaining a builder.
        /// </summary>
        Boolean AreParametersSupported(DeletionFileListBuilderParameters parameters);
    }
}

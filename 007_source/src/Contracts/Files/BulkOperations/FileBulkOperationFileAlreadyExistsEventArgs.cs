/*
 * Pairs one file operation with a writable Resolution, so the handler of this event can return its
 * choice through the arguments.
 */
using JalvaDor.Contracts.Files.Operations;
using System;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public class FileBulkOperationFileAlreadyExistsEventArgs : EventArgs
    {
        public FileBulkOperationFileAlreadyExistsResolution Resolution { get; set; }

        public FileOperationParameters Operation { get; set; }
    }
}

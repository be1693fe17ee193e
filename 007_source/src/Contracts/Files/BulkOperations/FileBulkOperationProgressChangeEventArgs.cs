/*
 * Progress snapshot of a running bulk operation: file counts, bytes processed against the total,
 * speeds, time remaining, and completion percentages for the current file and for the whole run.
 */
using JalvaDor.Contracts.Files.Operations;
using System;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public class FileBulkOperationProgressChangeEventArgs : EventArgs
    {
        public bool IsTotalFilesSizeCalculated { get; set; }

        public int ProcessedFilesCount { get; set; }

        public int TotalFilesCount { get; set; }

        public long BytesProcessed { get; set; }

        public long TotalBytes { get; set; }

        /// <summary>
        /// Both speeds are nullable, so a null means no speed is given and should not be read as
        /// zero.
        /// </summary>
        public double? CurrentFileSpeed { get; set; }

        public double? TotalSpeed { get; set; }

        public TimeSpan TimeRemaining { get; set; }

        public int CurrentFileCompletionPercentage { get; set; }

        public int TotalCompletionPercentage { get; set; }

        public FileOperationParameters CurrentOperation { get; set; }
    }
}

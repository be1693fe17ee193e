// Missing from the first commit: written from its caller (FileBulkOperationAgent in 008). An agent that runs a group of
// operations (FileOperationMode.Multiple) reports through these the operation in progress and the ones already done.
namespace JalvaDor.Contracts.Files.Operations
{
    public class BatchFileOperationProgressChangeEventArgs : FileOperationProgressChangeEventArgs
    {
        public FileOperationParameters[] CompletedOperations { get; set; }
        public FileOperationParameters CurrentOperation { get; set; }
        public FileOperationProgressChangeEventArgs CurrentProgress { get; set; }
        public FileOperationParameters[] GetCompletedOperations() => CompletedOperations ?? new FileOperationParameters[0];
        public FileOperationParameters GetCurrentOperation() => CurrentOperation;
        public FileOperationProgressChangeEventArgs GetCurrentProgress() => CurrentProgress;
    }

    public class BatchFileOperationStopEventArgs : FileOperationStopEventArgs
    {
        public FileOperationParameters[] Operations { get; set; }
        public int ProcessedCount { get; set; }
        public FileOperationParameters[] GetOperations() => Operations;
        public int GetProcessedCount() => ProcessedCount;
    }
}

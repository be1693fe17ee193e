// Missing from the first commit: the speed-measurement half of BlobFileCopier2.CopyContext (the autoprober reads
// the bytes sent so far and reports them as the operation's progress).
using System.Threading;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;
using JalvaDor.Contracts.Files.Operations;

partial class BlobFileCopier2
{
    partial class CopyContext
    {
        internal long GetBytesTransferred() => Interlocked.Read(ref bytesTransferred);

        internal void ReportSpeedMeasurement(SpeedMeasurementReportData report) =>
            progress?.Report(new FileOperationProgress
            {
                BytesTransferred = report.TotalBytesTransferred,
                CompletionPercentage = report.CompletionPercentage ?? 100
            });
    }
}

// Missing from the first commit: which of the two Azure file systems a delete works on.
partial class FileOperationAgentFactory2
{
    static bool IsShareLocation(FileOperationParameters parameters) =>
        parameters.SourceLocation.ServiceName == StringLookup.GetString(988786369);
}

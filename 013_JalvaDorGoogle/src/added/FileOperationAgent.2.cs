// Added: the rest of FileOperationAgent (Storage.Files/FileOperationAgent.cs), lost with the first commit: what it
// reads of the source, the source stream, and the speed reports it passes on as progress.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

internal sealed partial class FileOperationAgent
{
    static Task<FileReadingSupportInfo> GetReadingSupportInfoAsync(IFileSystemProvider provider, FileOperationParameters parameters, CancellationToken cancellationToken) =>
        provider.GetFileReadingSupportInfoAsync(parameters.SourceLocation.FileSystemNodeID, cancellationToken);

    static Task<Stream> OpenSourceStreamAsync(IFileSystemProvider provider, FileOperationParameters parameters, CancellationToken cancellationToken) =>
        provider.OpenFileForReadingAsync(new FileReadingParameters { FileNodeID = parameters.SourceLocation.FileSystemNodeID }, cancellationToken);

    void OnSpeedMeasured(SpeedMeasurementReportData data)
    {
        OnProgressChanged(new FileOperationProgressChangeEventArgs
        {
            BytesTransferred = data.TotalBytesTransferred,
            CompletionPercentage = data.CompletionPercentage ?? 0,
            Speed = data.AverageSpeedBps,
            TimeRemaining = data.TimeLeft,
        });
    }
}

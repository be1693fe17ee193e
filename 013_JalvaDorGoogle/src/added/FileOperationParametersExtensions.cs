// Added: FileOperationParameters.IsBucketLeasePeriodMarker (missing from the first commit), read by BulkRenameService:
// the operation of a bucket's rename list that creates the new bucket (the default rename list's CreateDirectory of
// the target), which is given the old bucket's properties.
using JalvaDor.Contracts.Files.Operations;

internal static class FileOperationParametersExtensions
{
    public static bool IsBucketLeasePeriodMarker(this FileOperationParameters operation) =>
        operation.OperationType == FileOperationType.CreateDirectory;
}

// Added: the closure piece of DataObjectImportProvider that the first commit lacks.
using JalvaDor.Contracts.Cloud.Provider;

internal sealed partial class DataObjectImportProvider
{
    private sealed partial class FileImportState
    {
        public bool IsSupportedBy(ICloudConnectionImportFromFileProvider provider) => provider.IsFileSupported(filePath, out fileTag);
    }
}

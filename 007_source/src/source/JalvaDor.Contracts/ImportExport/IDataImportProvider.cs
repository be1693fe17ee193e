/*
 * Import provider that carries the data format it handles.
 */
namespace JalvaDor.Contracts.ImportExport
{
    public interface IDataImportProvider
    {
        ImportExportType Type { get; }
    }
}

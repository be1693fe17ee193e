/*
 * Export provider that carries the data format it handles.
 */
namespace JalvaDor.Contracts.ImportExport
{
    public interface IDataExportProvider
    {
        ImportExportType Type { get; }
    }
}

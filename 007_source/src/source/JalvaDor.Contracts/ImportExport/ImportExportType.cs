/*
 * Data formats for import and export: XML, CSV or JSON.
 */
namespace JalvaDor.Contracts.ImportExport
{
    public enum ImportExportType
    {
        Xml,
        Csv,
        Json
    };
}

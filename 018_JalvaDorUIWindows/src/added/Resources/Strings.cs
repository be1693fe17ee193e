// Missing from the first commit: 018's Resources.Strings, lost with the .resx; each text inferred from its call site.
namespace JalvaDor.UI.Windows.Resources
{
    internal static class Strings
    {
        // the start page (StartPageService)
        internal static string StartPageServiceToolWindowsServiceID => "StartPage";
        internal static string StartPageHeader => "Start Page";
        internal static string StartPageShowStartPage => "_Start Page";

        // addresses (JalvaDorUri)
        internal static string ErrorPathCanNotBeEmpty => "The path cannot be empty.";
        internal static string ErrorSeparatorCharacterIsInvalid => "The path separator character is not valid.";

        // bulk file operations (BulkOperationLabels): the name, the gerund and the past of each operation
        internal static string FileBulkOperationDelete => "Delete";
        internal static string FileBulkOperationDownload => "Download";
        internal static string FileBulkOperationMove => "Move";
        internal static string FileBulkOperationUpload => "Upload";
        internal static string FileBulkOperationGerundDelete => "Deleting";
        internal static string FileBulkOperationGerundDownload => "Downloading";
        internal static string FileBulkOperationGerundMove => "Moving";
        internal static string FileBulkOperationGerundUpload => "Uploading";
        internal static string FileBulkOperationPastDelete => "Deleted";
        internal static string FileBulkOperationPastDownload => "Downloaded";
        internal static string FileBulkOperationPastMove => "Moved";
        internal static string FileBulkOperationPastUpload => "Uploaded";
    }
}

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

        // bulk file operations (BulkOperationLabels): the title (gerund) of each operation, the past tense its progress counts
        // with ("3 of 10 files copied"), and its short name
        internal static string FileBulkOperationDelete => "deleted";
        internal static string FileBulkOperationCopy => "copied";
        internal static string FileBulkOperationMove => "moved";
        internal static string FileBulkOperationGerundDelete => "Deleting";
        internal static string FileBulkOperationGerundCopy => "Copying";
        internal static string FileBulkOperationGerundMove => "Moving";
        internal static string FileBulkOperationGerundRename => "Renaming";
        internal static string FileBulkOperationGerundCreateDirectory => "Creating Folder";
        internal static string FileBulkOperationPastDelete => "Deleted";
        internal static string FileBulkOperationPastCopy => "Copied";
        internal static string FileBulkOperationPastMove => "Moved";
    }
}

// Missing from the first commit: the texts the pending-operation window (BulkOperationProgressWindow2, JobProgressDialog.cs)
// names, lost with their string table; each text inferred from its call site.
namespace JalvaDor.UI.Windows.Presentation.DataProcessing
{
    internal static class AmmyUiTexts
    {
        /// <summary>Caption of the message when the preparation of the operation fails.</summary>
        public static string Title => "JalvaDor";

        /// <summary>Main line of the message when the preparation of the operation fails.</summary>
        public static string FatalErrorOccurred => "The operation could not be prepared.";

        /// <summary>Caption of the question when the running operation reports an error.</summary>
        public static string Title2 => "JalvaDor";

        /// <summary>Main line of the question when the running operation reports an error.</summary>
        public static string OperationFailed => "An item could not be processed. Continue with the others?";
    }
}

// Missing from the first commit: the member FilePropertySavingUIService calls on its progress view (StatusLabelView).
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;

namespace Dialogs
{
    internal sealed partial class StatusLabelView
    {
        /// <summary>Shows how far the saving of the changed properties is.</summary>
        /// <param name="loaded">Whether the view was shown already (the first text is set before it is).</param>
        /// <param name="progress">The last progress reported, or null before the first.</param>
        public void PrepareOperation(bool loaded, FilePropertySavingChangesProgressInfo progress)
        {
            StatusText.Text = progress == null || progress.TotalFiles == 0
                ? "Saving the changes..."
                : string.Format("Saving the changes: {0} of {1} files", progress.ProcessedFiles, progress.TotalFiles);
        }
    }
}

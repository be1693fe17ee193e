namespace JalvaDor.Windows.Contracts.UI.Files.FileOperations
{
    /// <summary>
    /// Arguments passed to a create folder completion callback.
    /// </summary>
    public class CreateDirectoryCompletionArguments
    {
        /// <summary>
        /// Gets or sets whether the operation succeeded.
        /// </summary>
        public bool Succeeded
        {
            get { return m_succeeded; }
            set { m_succeeded = value; }
        }
        private bool m_succeeded;

        /// <summary>
        /// Gets or sets whether the operation is cancelled.
        /// </summary>
        public bool IsCancelled
        {
            get { return m_isCancelled; }
            set { m_isCancelled = value; }
        }
        private bool m_isCancelled;

        /// <summary>
        /// Gets or sets the ID of the new directory.
        /// </summary>
        public string NewDirectoryID
        {
            get { return m_newDirectoryID; }
            set { m_newDirectoryID = value; }
        }
        private string m_newDirectoryID;
    }
}

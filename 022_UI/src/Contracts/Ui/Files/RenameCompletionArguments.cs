namespace JalvaDor.Windows.Contracts.UI.Files.FileOperations
{
    /// <summary>
    /// Arguments passed to a rename completion callback.
    /// </summary>
    public class RenameCompletionArguments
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
        /// Gets or sets whether the operation has started.
        /// </summary>
        public bool OperationStarted
        {
            get { return m_operationStarted; }
            set { m_operationStarted = value; }
        }
        private bool m_operationStarted;

        /// <summary>
        /// Gets or sets the new file node ID.
        /// </summary>
        public string NewFileNodeID
        {
            get { return m_newFileNodeID; }
            set { m_newFileNodeID = value; }
        }
        private string m_newFileNodeID;
    }
}

namespace JalvaDor.Windows.Contracts.UI.Files.FileOperations
{
    /// <summary>
    /// Arguments passed to the file operation completion callback.
    /// </summary>
    public class CopyOrMoveCompletionArguments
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
        /// Gets or sets whether the operation started.
        /// </summary>
        public bool OperationStarted
        {
            get { return m_operationStarted; }
            set { m_operationStarted = value; }
        }
        private bool m_operationStarted;

        /// <summary>
        /// Gets or sets the IDs of the created file system nodes.
        /// </summary>
        public string[] CreatedNodeIDs
        {
            get { return m_createdNodeIDs; }
            set { m_createdNodeIDs = value; }
        }
        private string[] m_createdNodeIDs;
    }
}

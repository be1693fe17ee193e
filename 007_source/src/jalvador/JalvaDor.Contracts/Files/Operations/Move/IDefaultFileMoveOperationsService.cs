namespace JalvaDor.Contracts.Files.Operations.Move
{
    /// <summary>
    /// The default file move operations service.
    /// </summary>
    public interface IDefaultFileMoveOperationsService
    {
        /// <summary>
        /// Gets the default file operation agent.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The agent.</returns>
        IFileOperationAgent GetDefaultFileOperationAgent(FileOperationParameters parameters);
    }
}

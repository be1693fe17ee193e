namespace JalvaDor.Contracts.Files.FileManagementUI
{
    /// <summary>
    /// The file management UI service interface.
    /// </summary>
    public interface IFileManagementUIService
    {
        /// <summary>
        /// Gets a file management UI.
        /// </summary>
        /// <returns>The file management UI.</returns>
        IFileManagementUI GetFileManagementUI();
    }

    /// <summary>
    /// The file management UI mode enumeration.
    /// </summary>
    public enum FileManagementUIMode
    {
        SinglePanel,
        TwoPanel
    }
}

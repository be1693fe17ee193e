namespace JalvaDor.Azure.Contracts.UI
{
    /// <summary>
    /// Types of Azure storage services.
    /// </summary>
    public enum AzureStorageServiceType
    {
        /// <summary>
        /// Azure blob service.
        /// </summary>
        Blob,
        /// <summary>
        /// Azure file service.
        /// </summary>
        File,
        /// <summary>
        /// Azure table service.
        /// </summary>
        Table,
        /// <summary>
        /// Azure queue service.
        /// </summary>
        Queue,
    }
}

namespace JalvaDor.Contracts.Data.DataContext
{
    /// <summary>
    /// Data context service.
    /// </summary>
    public interface IDataContextService
    {
        /// <summary>
        /// Adds the data by the key.
        /// </summary>
        /// <param name="dataContextKey">
        /// The data key to use for data query.
        /// </param>
        /// <param name="data">
        /// The data to write.
        /// </param>
        /// <param name="forceOverwrite">
        /// The value which should be equals to true if data with the same key should be overwritten.
        /// Default value is "false".
        /// </param>
        void AddData(string dataContextKey, object data, bool forceOverwrite = false);

        /// <summary>
        /// Removes the data by the key.
        /// </summary>
        /// <param name="dataContextKey">
        /// The data key to use for data query.
        /// </param>
        /// <returns>
        /// "True" if data has been successfully removed; "false" otherwise.
        /// </returns>
        bool RemoveData(string dataContextKey);

        /// <summary>
        /// Gets a value which is equals to "true" if data with the specified key exists; "false" otherwise.
        /// </summary>
        /// <param name="dataContextKey">
        /// The data key to use for data query.
        /// </param>
        /// <returns>
        /// Data if the data exists; "null" otherwise.
        /// </returns>
        bool IsDataPresent(string dataContextKey);

        /// <summary>
        /// Gets data by the key.
        /// </summary>
        /// <param name="dataContextKey">
        /// The data key to use for data query.
        /// </param>
        /// <returns>
        /// Data if the data exists; throws an exception otherwise.
        /// </returns>
        object GetData(string dataContextKey);

        /// <summary>
        /// Gets data by the key.
        /// </summary>
        /// <param name="dataContextKey">
        /// The data key to use for data query.
        /// </param>
        /// <param name="data">
        /// Data if the data exists; "null" otherwise.
        /// </param>
        bool TryGetData(string dataContextKey, out object data);
    }
}

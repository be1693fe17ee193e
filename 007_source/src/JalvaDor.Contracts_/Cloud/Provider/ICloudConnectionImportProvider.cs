namespace JalvaDor.Contracts.Cloud.Provider
{
    /// <summary>
    /// Imports a cloud connection from a data object.
    /// </summary>
    public interface ICloudConnectionImportProvider
    {
        /// <summary>
        /// Gets a value determining whether a data object is supported by this import provider.
        /// </summary>
        /// <param name="dataObject">The data object to check.</param>
        /// <param name="cloudTypeID">
        /// If this method returns <c>true</c> contains the cloud type identifier of the data object.
        /// </param>
        /// <returns>
        /// <c>true</c> if the specified data object can be imported; otherwise, <c>false</c>.
        /// </returns>
        bool IsDataObjectSupported(object dataObject, out string cloudTypeID);

        /// <summary>
        /// Imports a cloud connection from a data object.
        /// </summary>
        /// <param name="parameters">The import parameters.</param>
        /// <returns>Import status.</returns>
        bool ImportFromDataObject(CloudConnectionImportParameters parameters);
    }

    /// <summary>
    /// Imports a cloud connection from an external source.
    /// </summary>
    public interface ICloudConnectionImportFromFileProvider
    {
        /// <summary>
        /// Gets a value determining whether a file is supported by this import provider.
        /// </summary>
        /// <param name="filePath">Full path to a file.</param>
        /// <param name="cloudTypeID">
        /// If this method returns <c>true</c> contains the cloud type identifier of the file.
        /// If this method returns <c>false</c> is <c>null</c>.
        /// </param>
        /// <returns>
        /// <c>true</c> if the specified file can be imported and <paramref name="cloudTypeID"/> corresponds to the actual cloud type of the file;
        /// otherwise, <c>false</c>.
        /// </returns>
        bool IsFileSupported(string filePath, out string cloudTypeID);

        /// <summary>
        /// Imports a cloud connection.
        /// </summary>
        /// <param name="parameters">The import parameters.</param>
        /// <returns>Import status.</returns>
        bool ImportFromFile(CloudConnectionImportFromFileParameters parameters);
    }
}

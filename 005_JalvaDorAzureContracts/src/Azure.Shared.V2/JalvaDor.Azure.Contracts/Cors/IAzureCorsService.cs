namespace JalvaDor.Azure.Contracts.Cors
{
    using JalvaDor.Azure.Contracts.FileSystem;
    using JalvaDor.Contracts.Cors;

    /// <summary>
    /// Interface IAzureCorsService
    /// </summary>
    public interface IAzureCorsService
    {
        /// <summary>
        /// Gets the cors.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <returns>CorsConfiguration.</returns>
        CorsConfiguration GetCors(IAzureFileSystemProvider provider);

        /// <summary>
        /// Sets the cors.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="cors">The cors.</param>
        void SetCors(IAzureFileSystemProvider provider, CorsConfiguration cors);
    }
}

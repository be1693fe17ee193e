namespace JalvaDor.Contracts.Data.Protection
{
    /// <summary>
    /// Data protection provider.
    /// </summary>
    public interface IDataProtectionProvider
    {
        /// <summary>
        /// Gets the scope of data protection supported by this provider.
        /// </summary>
        DataProtectionScope SupportedScopes { get; }

        /// <summary>
        /// Protects the data.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <param name="scope">The data protection scope.</param>
        /// <returns>A byte array representing the encrypted data.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="scope"/> is not a member of <see cref="DataProtectionScope"/>.</exception>
        byte[] Protect(byte[] data, DataProtectionScope scope);

        /// <summary>
        /// unprotects the data. The data must have been encrypted with the same data protection scope as the one used by the <see cref="Protect(byte[], DataProtectionScope)"/> method.
        /// </summary>
        /// <param name="data">The data to decrypt.</param>
        /// <param name="scope">The data protection scope used to encrypt the data.</param>
        /// <returns>A byte array representing the unencrypted data.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="scope"/> is not a member of <see cref="DataProtectionScope"/>.</exception>
        byte[] Unprotect(byte[] data, DataProtectionScope scope);
    }
}

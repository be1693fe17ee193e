using System.Security;

namespace JalvaDor.Contracts.Data.Protection
{
    /// <summary>
    /// Data protection service.
    /// </summary>
    /// <remarks>
    /// Encrypts and decrypts data using Data Protection API (DPAPI).
    /// </remarks>
    public interface IDataProtectionService
    {
        /// <summary>
        /// Protects a string value.
        /// </summary>
        /// <param name="value">The string to encrypt.</param>
        /// <param name="scope">One of the enumeration values that specifies the scope of encryption.</param>
        /// <returns>An encrypted string.</returns>
        string Protect(string value, DataProtectionScope scope);

        /// <summary>
        /// Unprotects a string value.
        /// </summary>
        /// <param name="value">The string to decrypt.</param>
        /// <returns>An unencrypted string.</returns>
        string Unprotect(string value);

        /// <summary>
        /// Protects a secure string value.
        /// </summary>
        /// <param name="value">The string to encrypt.</param>
        /// <param name="scope">One of the enumeration values that specifies the scope of encryption.</param>
        /// <returns>An encrypted string.</returns>
        string SecureProtect(SecureString value, DataProtectionScope scope);

        /// <summary>
        /// Unprotects a secure string value.
        /// </summary>
        /// <param name="value">The string to decrypt.</param>
        /// <returns>An unencrypted string.</returns>
        SecureString SecureUnprotect(string value);
    }
}

using System;

namespace JalvaDor.Contracts.DataProtection
{
    /// <summary>
    /// <para>
    /// Provides a unified API for protecting any sensitive data through applying some kind of endpoint encryption overlay using various, indepently 
    /// implemented, protection methods (example provider implementations could include Windows DPAPI or Microsoft Azure Key Vault data protection).
    /// </para>
    /// <para>
    /// Also provides scoped unprotection by searching all available providers for suitable one and letting it handle unprotection operation.
    /// </para>
    /// </summary>
    public interface IDataProtectionService
    {
        /// <summary>
        /// Protects given data using given scope.
        /// </summary>
        /// <param name="value">String value (UTF8 encoded) to protect. Does not accept null, but accepts empty string. If empty string is passed in then non-empty result is produced.</param>
        /// <returns>Resulting byte[] encoded as BASE64 string.</returns>
        String Protect(String value, DataProtectionScope scope);
        /// <summary>
        /// Unprotects given data.
        /// </summary>
        /// <param name="value">String value to unprotect.</param>
        /// <returns>Unprotected UTF8 string.</returns>
        String Unprotect(String value);
    }
}

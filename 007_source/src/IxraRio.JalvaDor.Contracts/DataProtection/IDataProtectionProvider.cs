namespace JalvaDor.Contracts.DataProtection
{
    /// <summary>
    /// Implements data protection using a specific method/API.
    /// </summary>
    public interface IDataProtectionProvider
    {
        DataProtectionScope SupportedScopes { get; }
        byte[] Protect(byte[] data, DataProtectionScope scope);
        byte[] Unprotect(byte[] data, DataProtectionScope scope);
    }
}

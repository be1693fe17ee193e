/*
 * Wraps Windows DPAPI, ProtectedData, for the current-user and local-machine scopes. The contract
 * scope is mapped to the system scope, and fixed entropy built from the UTF-8 bytes of a resolved
 * string is added. Unprotect succeeds only with the same scope and entropy that Protect used.
 */
using System;
using System.ComponentModel.Composition;
using System.Text;

using JalvaDor.Contracts.Data.Protection;

[Export(typeof(IDataProtectionProvider))]
internal sealed class DpapiDataProtectionProvider : IDataProtectionProvider
{
  public DataProtectionScope SupportedScopes
  {
    get { return DataProtectionScope.CurrentUser | DataProtectionScope.LocalMachine; }
  }

  private static Byte[] GetEntropy()
  {
    return Encoding.UTF8.GetBytes(StringResolver.GetString(-1741633179));
  }

  private System.Security.Cryptography.DataProtectionScope ToSystemScope(DataProtectionScope scope)
  {
    switch (scope)
    {
      case DataProtectionScope.CurrentUser:
        return System.Security.Cryptography.DataProtectionScope.CurrentUser;
      case DataProtectionScope.LocalMachine:
        return System.Security.Cryptography.DataProtectionScope.LocalMachine;
      // Any other value, including both scopes combined, throws, so callers must pass exactly one
      // scope.
      default:
        throw new ArgumentException();
    }
  }

  public Byte[] Protect(Byte[] data, DataProtectionScope scope)
  {
    return System.Security.Cryptography.ProtectedData.Protect(data, GetEntropy(), ToSystemScope(scope));
  }

  public Byte[] Unprotect(Byte[] data, DataProtectionScope scope)
  {
    return System.Security.Cryptography.ProtectedData.Unprotect(data, GetEntropy(), ToSystemScope(scope));
  }
}

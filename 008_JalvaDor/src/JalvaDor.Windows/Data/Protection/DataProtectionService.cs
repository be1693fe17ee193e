/*
 * Turns strings and SecureStrings into text made of a scope prefix followed by Base64 ciphertext,
 * and turns such text back. Protect looks up the prefix for the scope and encodes the text as
 * UTF-8. It then encrypts through the first imported provider whose SupportedScopes overlaps the
 * scope and Base64-encodes the result. Unprotect reads the scope back from the prefix, strips the
 * prefix, then decodes and decrypts through the same provider lookup. The SecureString variants
 * take the same path but overwrite their temporary char and byte buffers afterwards.
 * GetDataProtectionScopeString and DecodeProtectedString must use the same resource prefixes for
 * the round trip to work.
 */
namespace Services
{
    using JalvaDor.Contracts.Data.Protection;
    using System;
    using System.ComponentModel.Composition;
    using System.Security;
    using System.Text;

    [Export(typeof(IDataProtectionService))]
    internal sealed class DataProtectionService : IDataProtectionService
    {
        #region identity

        /// <summary>
        /// Holds every exported IDataProtectionProvider. The order of this array decides which
        /// provider wins when more than one supports a scope.
        /// </summary>
        [ImportMany]
        private IDataProtectionProvider[] _providers;

        #endregion

        #region operations

        /// <summary>
        /// Returns the encryption provider that supports the specified scope.
        /// </summary>
        private IDataProtectionProvider GetProvider(DataProtectionScope scope)
        {
            foreach (var provider in _providers)
            {
                // Scopes are treated as flags: a provider qualifies when any bit of its
                // SupportedScopes is set in the request. For example, a provider reporting
                // Application matches a request for Application.
                if ((provider.SupportedScopes & scope) != DataProtectionScope.None)
                    return provider;
            }

            // Reached when the array is empty or no provider overlaps the requested scope.
            throw new Exception(ResourceStrings.GetResourceText(461342106));
        }

        private byte[] Protect(byte[] data, DataProtectionScope scope) =>
            GetProvider(scope).Protect(data, scope);

        private byte[] Unprotect(byte[] data, DataProtectionScope scope) =>
           GetProvider(scope).Unprotect(data, scope);
        #endregion

        #region interfaces

        #region IDataProtectionService

        public string Protect(string text, DataProtectionScope scope)
        {
            if (text == null)
                throw new ArgumentException(ResourceStrings.GetResourceText(461341791));

            // The scope is checked here, before any encryption, and an unsupported value throws
            // ArgumentException.
            string prefix = GetDataProtectionScopeString(scope);

            return prefix + Convert.ToBase64String(Protect(Encoding.UTF8.GetBytes(text), scope));
        }

        /// <see cref="IDataProtectionService.Unprotect(string)"/>
        public string Unprotect(string protectedText)
        {
            if (protectedText == null)
                throw new ArgumentException(ResourceStrings.GetResourceText(461341791));

            // The scope written into the prefix, not a caller argument, chooses the provider, so
            // text is decrypted under the scope it was protected with.
            DecodeProtectedString(protectedText, out DataProtectionScope scope, out string textToDecrypt);

            // Convert.FromBase64String throws FormatException when the text after the prefix is
            // not valid Base64.
            var bytesToDecrypt = Convert.FromBase64String(textToDecrypt);

            // decrypt the bytes

            var decryptedBytes = Unprotect(bytesToDecrypt, scope);

            // Convert the bytes into a string.

            return Encoding.UTF8.GetString(decryptedBytes);
        }
        #endregion

        #endregion

        #region entities

        public string SecureProtect(SecureString text, DataProtectionScope scope)
        {
            if (text == null)
                throw new ArgumentException(ResourceStrings.GetResourceText(461341791));

            int i;
            var charText = SecureStringToChars(text);
            byte[] bytesToEncrypt = Encoding.UTF8.GetBytes(charText);

            // Takes the same prefix plus Base64 form as the string overload, so Unprotect and
            // SecureUnprotect can read either result.
            string result = GetDataProtectionScopeString(scope) + Convert.ToBase64String(Protect(bytesToEncrypt, scope));

            // Keep the array exposure to a minimum
            for (i = 0; i < charText.Length; i++)
                charText[i] = '0';
            // Bytes are wiped with 0 and chars with the character '0'. Only these local buffers
            // are cleared; the returned string is not.
            for (i = 0; i < bytesToEncrypt.Length; i++)
                bytesToEncrypt[i] = 0;

            return result;
        }

        public SecureString SecureUnprotect(string protectedText)
        {
            if (protectedText == null)
                throw new ArgumentException(ResourceStrings.GetResourceText(461341791));

            int i;
            DecodeProtectedString(protectedText, out DataProtectionScope scope, out string textToDecrypt);

            // Decode the Base64 string back to the encrypted data bytes.
            var bytesToDecrypt = Convert.FromBase64String(textToDecrypt);

            // Decrypt the bytes.
            var decryptedBytes = Unprotect(bytesToDecrypt, scope);

            // Convert the bytes into a string.
            var decryptedChars = Encoding.UTF8.GetChars(decryptedBytes);

            // Convert the chars into a secure string.
            var result = new SecureString();
            foreach (char c in decryptedChars)
                result.AppendChar(c);
            // Read-only, so callers can't append to or change the returned SecureString.
            result.MakeReadOnly();

            // Keep the array exposure to a minimum
            for (i = 0; i < decryptedBytes.Length; i++)
                decryptedBytes[i] = 0;
            for (i = 0; i < decryptedChars.Length; i++)
                decryptedChars[i] = '0';

            return result;
        }

        private static string GetDataProtectionScopeString(DataProtectionScope scope)
        {
            string prefix;
            // Each of the three single scopes maps to its own resource prefix. None, or any
            // combined flag value, falls to the default case and throws.
            switch (scope)
            {
                case DataProtectionScope.CurrentUser:
                    prefix = ResourceStrings.GetResourceText(461341771);
                    break;
                case DataProtectionScope.LocalMachine:
                    prefix = ResourceStrings.GetResourceText(461341808);
                    break;
                case DataProtectionScope.Application:
                    prefix = ResourceStrings.GetResourceText(461341821);
                    break;
                default:
                    throw new ArgumentException(ResourceStrings.GetResourceText(461341802));
            }
            return prefix;
        }

        private static void DecodeProtectedString(string str, out DataProtectionScope scope, out string textToDecrypt)
        {
            // Ordinal comparison matches the prefixes character for character, independent of
            // culture. Text with no known prefix throws.
            if (str.StartsWith(ResourceStrings.GetResourceText(461341771), StringComparison.Ordinal))
                scope = DataProtectionScope.CurrentUser;
            else if (str.StartsWith(ResourceStrings.GetResourceText(461341808), StringComparison.Ordinal))
                scope = DataProtectionScope.LocalMachine;
            else if (str.StartsWith(ResourceStrings.GetResourceText(461341821), StringComparison.Ordinal))
                scope = DataProtectionScope.Application;
            else
                throw new Exception(ResourceStrings.GetResourceText(461341718));

            // Drops exactly four characters whichever prefix matched. Each scope prefix must
            // therefore be four characters long for the Base64 part to come out intact.
            textToDecrypt = str.Substring(4);
        }

        private static char[] SecureStringToChars(SecureString value)
        {
            // Sized from value.Length, so Marshal.Copy takes exactly that many UTF-16 chars from
            // the BSTR.
            var valueChars = new char[value.Length];

            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(value);
                System.Runtime.InteropServices.Marshal.Copy(valuePtr, valueChars, 0, value.Length);
            }
            finally
            {
                // The finally block zeroes and frees the unmanaged BSTR even if the copy throws.
                // The returned managed array is the caller's to wipe, as SecureProtect does.
                if (valuePtr != IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(valuePtr);
            }

            return valueChars;
        }


        #endregion
    }
}

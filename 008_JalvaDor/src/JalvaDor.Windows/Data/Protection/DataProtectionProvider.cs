/*
 * Exported protection provider that reports only the Application scope. It sends every protect and
 * unprotect call to PortableDataProtection.Process, with a flag choosing the direction. The scope
 * argument is not passed on.
 */
namespace Services
{
    using JalvaDor.Contracts.Data.Protection;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Provides data protection for the all-machines scope.
    /// </summary>
    [Export(typeof(IDataProtectionProvider))]
    internal sealed class DataProtectionProvider : IDataProtectionProvider
    {
        #region identity

        public DataProtectionProvider() { }

        #endregion

        #region interfaces


        /// <summary>
        /// DataProtectionService picks providers by ANDing this value with the requested scope, so
        /// this provider is chosen only for requests that include Application.
        /// </summary>
        public DataProtectionScope SupportedScopes => DataProtectionScope.Application;

        public byte[] Protect(byte[] userData, DataProtectionScope scope) => ProcessData(userData, true);

        public byte[] Unprotect(byte[] encryptedData, DataProtectionScope scope) => ProcessData(encryptedData, false);

        #endregion

        #region entities

        private static byte[] ProcessData(byte[] data, bool encrypt) =>
            PortableDataProtection.Process(data, encrypt);

        #endregion
    }
}

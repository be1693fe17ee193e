using System;

namespace JalvaDor.Contracts.Data.Protection
{
    /// <summary>
    /// Data protection scope.
    /// </summary>
    [Flags]
    public enum DataProtectionScope
    {
        /// <summary>No scope.</summary>
        None = 0,

        /// <summary>
        /// Protect the data so that only the current user can access it.
        /// </summary>
        CurrentUser = 1,

        /// <summary>
        /// Protect the data so that any user on the computer can access it.
        /// </summary>
        LocalMachine = 2,

        /// <summary>
        /// The data is protected for the whole application (all users). This is a portable scope.
        /// </summary>
        Application = 4,
    }
}

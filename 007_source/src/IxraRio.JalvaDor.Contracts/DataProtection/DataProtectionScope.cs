using System;

namespace JalvaDor.Contracts.DataProtection
{
    /// <summary>
    /// Specifies what a data protection operation protects data for.
    /// </summary>
    [Flags]
    public enum DataProtectionScope
    {
        /// <summary>
        /// Protected data can only be unprotected by any process of the same user.
        /// </summary>
        CurrentUser = 1,
        /// <summary>
        /// Protected data can be unprotected by any process on the same machine.
        /// </summary>
        LocalMachine = 2,
        /// <summary>
        /// Protected data can be unprotected by literally anybody.
        /// </summary>
        Public = 4
    }
}

using System;

namespace JalvaDor.Contracts
{
    /// <summary>
    /// Provides information about the running application.
    /// </summary>
    public interface IChassisService
    {
        /// <summary>
        /// Gets the elapsed lifetime.
        /// </summary>
        TimeSpan ElapsedLifetime { get; }
    }
}

using System;

namespace JalvaDor.Contracts
{
    /// <summary>
    /// Exception throwing helper.
    /// </summary>
    public static class ThrowExceptionHelper
    {
        /// <summary>
        /// Throws <see cref="ArgumentException"/> relevant to a non-exising identifier.
        /// </summary>
        /// <param name="id">The identifier which doesn't exist.</param>
        public static void ThrowIDNotFoundException(object id)
        {
            throw new ArgumentException(string.Format(Resources.ExceptionStrings.IDNotFound, id.ToString()));
        }
    }
}

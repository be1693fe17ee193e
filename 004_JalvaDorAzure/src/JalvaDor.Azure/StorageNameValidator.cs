/*
 * Checks a storage resource name against naming rules and returns a message for the first rule it
 * breaks, or null when the name passes.
 */
using System.Linq;

sealed class StorageNameValidator
{
    /// <summary>
    /// Validates a storage resource name.
    /// </summary>
    /// <param name="paramName">The parameter name.</param>
    /// <param name="value">The name to be validated.</param>
    /// <param name="throwOnFailure">Specifies whether uppercase letters are treated as an error.</param>
    /// <returns>The error message or <c>null</c>.</returns>
    public static string ValidateStorageName(string paramName, string value, bool throwOnFailure)
    {
        // paramName is lowercased only for use in the messages, and the final message
        // re-capitalizes its first letter.
        paramName = paramName.ToLower();

        // When the flag is set, any character that changes under ToLowerInvariant yields an error.
        // Otherwise uppercase letters pass the later letter-or-digit check.
        if (throwOnFailure)
        {
            if (!value.Equals(value.ToLowerInvariant(), System.StringComparison.Ordinal))
                return "The " + paramName + " name may contain only lowercase letters.";
        }

        int length = value.Length;
        if (length < 3 || length > 63)
            return "The " + paramName + " name must be between 3 and 63 characters long.";

        if (value.StartsWith("-"))
            return "The " + paramName + " name may not start with a dash.";

        // Tracks whether the previous character was a dash. For example, "ab--c" fails at the
        // second dash, and "abc-" passes the loop but fails the end check below.
        bool lastWasDash = false;
        foreach (char c in value)
        {
            if (char.IsLetterOrDigit(c))
            {
                lastWasDash = false;
                continue;
            }

            if (c == '-')
            {
                if (lastWasDash)
                    return "A " + paramName + " name may not contain consecutive dashes.";
                lastWasDash = true;
                continue;
            }

            return (char.ToUpper(paramName.First()) + paramName.Substring(1)) + " names may contain only letters, dashes and digits.";
        }

        if (lastWasDash)
            return "The " + paramName + " name may not end with a dash.";

        return null;
    }
}

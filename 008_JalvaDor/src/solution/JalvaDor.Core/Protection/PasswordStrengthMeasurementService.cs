/*
 * Rates a password held in a SecureString. It copies the password to a char array, returns Illegal
 * below the minimum length, and otherwise scores every six-character window. A window earns points
 * for mixing cases, for mixing digits with letters and for containing a listed symbol. It earns 30
 * more when it has no triple repeat and no three-character run from either sequence base. The
 * highest window score, plus 20 for passwords of twelve or more characters, is mapped to a
 * PasswordStrength level. Temporary arrays are overwritten with '0' characters after use.
 */
namespace Services
{
    using JalvaDor.Contracts.Protection;
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security;

    [Export(typeof(IPasswordStrengthMeasurementService))]
    internal sealed class PasswordStrengthMeasurementService : IPasswordStrengthMeasurementService
    {
        #region identity

        /// <summary>
        /// Every three-character slice of each base, forwards and reversed, counts as a sequential
        /// run.
        /// </summary>
        private static readonly string SequentialLettersBase =
            ResourceStrings.GetResourceText(461350861);

        private static readonly string SequentialNumbersBase =
            ResourceStrings.GetResourceText(461350883);

        /// <summary>
        /// Only these characters count as symbols. Others, such as a space, '+' or '=', add no
        /// symbol points.
        /// </summary>
        private static readonly char[] NonAlphaNumericCharacters = new char[] { '.', '[', '!', '@', '#', '$', '%', '^', '&', '*', '?', '_', '~', '-', '(', ')', ',', ']', '\'' };

        #endregion

        #region interfaces
        #region IPasswordStrengthMeasurementService

        public PasswordStrength Measure(SecureString password, PasswordStrengthMeasurementParameters parameters)
        {
            if (password == null)
                throw new ArgumentNullException(ResourceStrings.GetResourceText(461350786));

            if (parameters == null)
                throw new ArgumentNullException(ResourceStrings.GetResourceText(461350799));

            // Enforce a minimum length.
            if (parameters.MinPasswordLength < 6)
                parameters.MinPasswordLength = 6;

            var passwordChars = PasswordToChars(password);

            // No need to check other criteria if password doesn't match minimum length
            var strength = CheckLength(passwordChars, parameters);
            return strength;
        }
        #endregion
        #endregion

        #region entities

        /// <summary>
        /// Converts a SecureString object to a char array.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static char[] PasswordToChars(SecureString str)
        {
            var passwordChars = new char[str.Length];
            IntPtr valuePtr = IntPtr.Zero;

            try
            {
                valuePtr = Marshal.SecureStringToBSTR(str);
                Marshal.Copy(valuePtr, passwordChars, 0, str.Length);
            }
            finally
            {
                // ZeroFreeBSTR clears the unmanaged copy before freeing it, even when Marshal.Copy
                // throws.
                if (valuePtr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(valuePtr);
            }

            return passwordChars;
        }

        /// <summary>
        /// Measures the password strength by its length and the variety of its characters.
        /// </summary>
        /// <param name="p">The password to measure.</param>
        /// <param name="parameters">The parameters that specify strength measurement behavior.</param>
        private static PasswordStrength CheckLength(char[] p, PasswordStrengthMeasurementParameters parameters)
        {
            // Make sure we satisfy the minimum required password length
            if (p.Length < parameters.MinPasswordLength)
                return PasswordStrength.Illegal;

            int sequentialGroupDiffLevel = 0;

            // A password of length L gives L-5 windows, starting at 0 through L-6. For example, an
            // 8-character password is scored at windows 0, 1 and 2.
            for (int i = 0; i < p.Length - 5; i++)
            {
                char[] subPassword = new char[6];
                Array.Copy(p, i, subPassword, 0, 6);

                var cr = CheckDistanceBetweenGroups(subPassword);
                sequentialGroupDiffLevel = Math.Max(sequentialGroupDiffLevel, cr);
                // Each window copy is cleared right after it is scored.
                Zero(subPassword);
            }

            // Increase the difference for a longer password.
            if (p.Length >= 12)
                sequentialGroupDiffLevel += 20;

            // The score bands are: below 10 High, 10–29 Guarded, 30–49 Elevated, 50–69 Critical,
            // and 70 or more Severe. For example, a 12-character password whose best window scores
            // 40 reaches 60 after the length bonus and returns Critical.
            if (sequentialGroupDiffLevel < 10)
                return PasswordStrength.High;
            if (sequentialGroupDiffLevel < 30)
                return PasswordStrength.Guarded;
            if (sequentialGroupDiffLevel < 50)
                return PasswordStrength.Elevated;
            if (sequentialGroupDiffLevel < 70)
                return PasswordStrength.Critical;
            return PasswordStrength.Severe;
        }

        /// <summary>
        /// Calculate the distance between types of characters
        /// </summary>
        /// <param name="password"></param>
        private static int CheckDistanceBetweenGroups(char[] password)
        {
            bool containsUpperCharacter = false;
            bool containsLowerCharacter = false;
            bool containsDigit = false;
            bool containsAlpha = false;
            bool containsNonAlphaNumeric = false;

            foreach (char c in password)
            {
                // IsLetter is tested apart from the case checks, so a letter with no case still
                // counts as alpha for the digit-and-letter points.
                if (char.IsLetter(c))
                {
                    containsAlpha = true;
                }

                if (char.IsUpper(c))
                {
                    containsUpperCharacter = true;
                }
                else if (char.IsLower(c))
                {
                    containsLowerCharacter = true;
                }
                else if (char.IsDigit(c))
                {
                    containsDigit = true;
                }
                else if (!containsNonAlphaNumeric)
                {
                    // Reached only for characters that are not upper, lower or digit. Once a
                    // listed symbol is seen, the guard skips the lookup, so a later character
                    // can't reset the flag to false.
                    containsNonAlphaNumeric = NonAlphaNumericCharacters.Contains(c);
                }
            }

            // Each group rule adds 20: both cases present, a digit together with any letter, and a
            // listed symbol. For example, "Ab1!xy" earns all three, for 60.
            int tempStringGroupsScore = 0;

            if (containsLowerCharacter && containsUpperCharacter)
                tempStringGroupsScore += 20;

            if (containsDigit && containsAlpha)
                tempStringGroupsScore += 20;

            if (containsNonAlphaNumeric)
                tempStringGroupsScore += 20;

            int i, j, k;

            // Set when either a triple repeat or a sequential run is found; either one withholds
            // the 30 bonus points.
            bool temp = false;

            // Slides a three-character frame over lowered characters, so "aAa" counts as a repeat.
            // The first comparison in each frame matches the start character with itself, so
            // repeatCount reaches 3 only when all three characters are equal.
            for (i = 0; i < password.Length - 2; i++)
            {
                int repeatCount = 0;
                char lastChar = char.ToLower(password[i]);
                for (j = i; j < i + 3; j++)
                {
                    char currentChar = char.ToLower(password[j]);
                    if (currentChar == lastChar)
                    {
                        repeatCount++;
                    }
                    else
                    {
                        repeatCount = 0;
                    }
                    lastChar = currentChar;
                    if (repeatCount == 3)
                    {
                        break;
                    }
                }

                if (repeatCount == 3)
                {
                    temp = true;
                    break;
                }
            }

            bool sequentialFound = false;
            // For each three-character frame, number slices are tried first, and letter slices
            // only when no number slice matched. Matching is case-sensitive because IndexOf is
            // called with false.
            for (i = 0; i < password.Length - 2; i++)
            {
                sequentialFound = false;

                for (j = 0; j <= SequentialNumbersBase.Length - 3; j++)
                {
                    char[] subSequentialCharArray = SequentialNumbersBase.ToCharArray(j, 3);


                    // The reversed copy lets descending runs match as well as ascending ones.
                    char[] reverseArray = subSequentialCharArray.Reverse().ToArray();

                    if ((IndexOf(password, i, 3, subSequentialCharArray, false) >= 0) ||
                        (IndexOf(password, i, 3, reverseArray, false) >= 0))
                    {
                        sequentialFound = true;
                        break;
                    }
                    else
                    {
                        Zero(subSequentialCharArray);
                        Zero(reverseArray);
                    }
                }

                if (!sequentialFound)
                {
                    for (k = 0; k <= SequentialLettersBase.Length - 3; k++)
                    {
                        char[] subSequentialCharArray = SequentialLettersBase.ToCharArray(k, 3);


                        char[] reverseArray = subSequentialCharArray.Reverse().ToArray();

                        if ((IndexOf(password, i, 3, subSequentialCharArray, false) >= 0) ||
                            (IndexOf(password, i, 3, reverseArray, false) >= 0))
                        {
                            sequentialFound = true;
                            break;
                        }
                        else
                        {
                            Zero(subSequentialCharArray);
                            Zero(reverseArray);
                        }
                    }
                }

                if (sequentialFound)
                {
                    temp = true;
                    break;
                }
            }

            // The only caller passes six-character windows, so the length test holds. A window
            // like "Ab1!xy" containing no base run and no repeat would score 90.
            if (!sequentialFound && !temp && password.Length >= 3)
                tempStringGroupsScore += 30;

            return tempStringGroupsScore;
        }

        /// <summary>
        /// Returns the starting index of the first occurrence of the 
        /// pattern in the character array who's length is specified.  The array 
        /// length can be specified as -1, in which case the search will search from the 
        /// start index all the way to the end of the array.
        /// </summary>
        /// <param name="array">The character array to look in.</param>
        /// <param name="startAt">The starting index in the array to begin searching in.</param>
        /// <param name="arrayLength">The length of the array to actually look in. Can be specified as -1, in 
        /// which case the entire array will be searched.</param>
        /// <param name="pattern">The pattern to find.</param>
        /// <param name="caseInsensitive">If true, a case insensitive search will be performed.  Otherwise, the search
        /// will be case sensitive.</param>
        /// <returns></returns>
        private static int IndexOf(char[] array, int startAt, int arrayLength, char[] pattern, bool caseInsensitive)
        {
            // Null or empty input, or a negative start, returns -1 rather than throwing.
            if (array == null ||
                array.Length == 0 ||
                startAt < 0 ||
                pattern == null ||
                pattern.Length == 0)
                return -1;

            if (arrayLength == -1)
                arrayLength = array.Length;

            if (arrayLength == 0 ||
                pattern.Length > arrayLength)
                return -1;

            int patternIndex = 0;
            // Scans arrayLength elements from startAt, so callers must keep that range inside the
            // array. CheckDistanceBetweenGroups passes a start of at most Length-3 with a length
            // of 3, so a hit needs all three characters to match in order.
            for (int index = startAt; index < startAt + arrayLength; index++)
            {
                char c = pattern[patternIndex];
                if (caseInsensitive)
                    c = char.ToLower(c);
                char c2 = array[index];
                if (caseInsensitive)
                    c2 = char.ToLower(c2);
                // A mismatch restarts matching from the pattern's first character at the next
                // element. The early exit fires when index plus the pattern length equals
                // arrayLength. For example, startAt 0, arrayLength 3 and a three-character pattern
                // stop at the first mismatch.
                if (c2 != c)
                {
                    patternIndex = 0;

                    if (index + pattern.Length == arrayLength)
                        break;
                }
                else
                {
                    patternIndex++;
                    if (patternIndex == pattern.Length)
                    {
                        // Converts the index of the last matched element back to the match start.
                        // For example, a three-character pattern completing at index 4 returns 2.
                        return (index - (pattern.Length - 1));
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Clears the password in memory.
        /// </summary>
        /// <param name="passwordCharsArray"></param>
        private static void Zero(char[] passwordCharsArray)
        {
            if (passwordCharsArray == null)
                return;

            // Overwrites each element with the character '0', not '\0'; the array keeps its
            // length.
            for (int i = 0; i < passwordCharsArray.Length; i++)
                passwordCharsArray[i] = '0';

        }


        #endregion
    }
}

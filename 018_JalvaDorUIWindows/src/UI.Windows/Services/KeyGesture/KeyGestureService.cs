/*
 * Compares two key gestures given as strings: the key names are parsed into WPF Key values, and
 * the comma-separated modifier lists are compared regardless of their order, spacing and letter
 * case.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

using JalvaDor.Contracts.Shell.KeyGesture;

namespace App.Shell
{
    [Export(typeof(IKeyGestureService))]
    internal sealed class KeyGestureService : IKeyGestureService
    {
        public bool AreKeyGesturesEqual(KeyGestureInfo x, KeyGestureInfo y)
        {
            {
                // This Enum.Parse call is case-sensitive and throws if a key name is null or not a
                // Key member, so an invalid gesture raises an exception rather than returning
                // false.
                var xKey = (Key)Enum.Parse(typeof(Key), x.Key);
                var yKey = (Key)Enum.Parse(typeof(Key), y.Key);

                if (xKey != yKey)
                    return false;
            }

            //CC: Basic modifier handling
            if (string.IsNullOrEmpty(x.Modifiers))
            {
                // Null and empty both mean no modifiers, so they match each other.
                return string.IsNullOrEmpty(y.Modifiers);
            }
            else if (string.IsNullOrEmpty(y.Modifiers))
            {
                return false;
            }

            // Sorting makes order irrelevant: "Shift, Ctrl" and "ctrl,shift" become Ctrl,Shift and
            // ctrl,shift, which the case-insensitive comparison below accepts as equal. Duplicates
            // still count, so "Ctrl,Ctrl" differs from "Ctrl".
            var xModifiersEnumerator = SplitModifiers(x.Modifiers).OrderBy(p => p);
            var yModifiersEnumerator = SplitModifiers(y.Modifiers).OrderBy(p => p);

            var comparer = StringComparer.OrdinalIgnoreCase;
            return xModifiersEnumerator.SequenceEqual(yModifiersEnumerator, comparer);
        }

        static string[] SplitModifiers(string modifiers)
        {
            return modifiers
                .Replace(" ", string.Empty)
                .Split(new[] { ',' });
        }
    }
}

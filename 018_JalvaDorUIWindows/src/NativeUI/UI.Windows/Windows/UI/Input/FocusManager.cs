/*
 * Decides whether a navigation key should be handled inside a given scope, based on where WPF
 * keyboard focus currently sits. Focus outside the scope means no, and focus scopes on the visual
 * path from the focused element up to the scope can claim the key first.
 */
using JalvaDor.Windows.Contracts.UI.Input;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.ComponentModel.Composition;

namespace App.Shell
{
    [Export(typeof(IFocusManager))]
    sealed class FocusManager2 : IFocusManager
    {
        #region IFocusManager Members

        public bool ShouldProcessKeyboardNavigation(DependencyObject scope, Key key)
        {
            if (scope == null)
            {
                throw new NullReferenceException(ResourceStrings.GetString(1711090289));
            }

            // Focus can rest on something that is not a DependencyObject, or on nothing; both
            // cases fall through to allowing navigation.
            var focused = Keyboard.FocusedElement as DependencyObject;
            if (focused == null)
            {
                return true;
            }

            if (scope == focused)
            {
                return true;
            }

            // Focus lies elsewhere in the tree, so this scope should leave the key alone.
            if (!IsDescendant(scope, focused))
            {
                return false;
            }

            // Walks visual parents from the focused element upward, stopping before the scope, so
            // the scope itself is never asked. The first IFocusScope that returns true from
            // PreviewKeyboardNavigation claims the key.
            for (var current = focused; current != null && current != scope; current = VisualTreeHelper.GetParent(current))
            {
                var focusScope = current as IFocusScope;
                if (focusScope != null && focusScope.PreviewKeyboardNavigation(key))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Covers both 2D and 3D visuals; any other focused object, such as a ContentElement,
        /// counts as not a descendant.
        /// </summary>
        private static bool IsDescendant(DependencyObject ancestor, object element)
        {
            var visual3D = element as Visual3D;
            if (visual3D != null)
            {
                return visual3D.IsDescendantOf(ancestor);
            }

            var visual = element as Visual;
            return visual != null && visual.IsDescendantOf(ancestor);
        }
    }
}

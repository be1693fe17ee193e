using System.Windows;
using System.Windows.Controls;

namespace PopupMenus
{
    internal static class AnimationPropertyHelper
    {

        /// <summary>
        /// Used to indicate if the animation that is performed
        ///</summary>
        public static readonly DependencyProperty AnimationPerformedProperty = DependencyProperty.RegisterAttached("AnimationPerformed", typeof(bool), typeof(AnimationPropertyHelper), new PropertyMetadata(false, null, new CoerceValueCallback(CoerceAnimationPerformed)));
        /// <summary>
        /// Gets a value, if the animation was performed
        /// </summary>
        /// <param name="obj">Dependency object which will be
        /// asked about the animation state</param>
        /// <returns>Returns true when the animation was performed</returns>
        public static bool GetAnimationPerformed(DependencyObject obj) => (bool)obj.GetValue(AnimationPerformedProperty);

        /// <summary>
        /// Sets a value which represents a value indicating if the animation was performed.
        /// </summary>
        /// <param name="obj">Dependency object to which the animation state should
        /// be bound to</param>
        /// <param name="value"></param>
        public static void SetAnimationPerformed(DependencyObject obj, bool value)
        {
            obj.SetValue(AnimationPerformedProperty, value);
        }
        static object CoerceAnimationPerformed(DependencyObject dependencyObject, object baseValue)
        {
            var alreadyPerformed = (bool)dependencyObject.GetValue(AnimationPerformedProperty);

            if (alreadyPerformed)
                return true;
            else
                return baseValue;
        }
    }
}

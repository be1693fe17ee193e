using System.Windows;

namespace JalvaDor.UI.Windows.Presentation.Utilities
{
    /// <summary>
    /// Provides utility functions to deal with the logical tree.
    /// </summary>
    public static class LogicalTreeUtilities
    {
        /// <summary>
        /// Determines whether the object instance 'child' is contained withing the scope of 'parent'.
        /// </summary>
        /// <param name="parent">The instance of 'parent'.</param>
        /// <param name="child">The instance of 'child'.</param>
        /// <returns>True if 'child' is within the scope of 'parent', false if not.</returns>
        public static bool IsChild(DependencyObject parent, DependencyObject child)
        {
            DependencyObject current = child;

            while (current != default(DependencyObject))
            {
                if (current == parent)
                {
                    break;
                }

                current = LogicalTreeHelper.GetParent(current);
            }

            return current != null;
        }

        /// <summary>
        /// Searches for a resource of the specified resource key, and throws an exception if the resource is not found.
        /// </summary>
        /// <param name="d">The dependency object on which the resource is searched for.</param>
        /// <param name="resourceKey">The key of the resource to retrieve.</param>
        /// <returns>The object matching the specified resource key.</returns>
        public static object FindResource(DependencyObject d, object resourceKey)
        {
            if (d == null)
            {
                return null;
            }

            if (d is FrameworkElement element)
            {
                return element.FindResource(resourceKey);
            }
            else if (d is FrameworkContentElement contentElement)
            {
                return contentElement.FindResource(resourceKey);
            }

            return null;
        }

        /// <summary>
        /// Searches for a resource of the specified resource key, and returns null if the resource is not found.
        /// </summary>
        /// <param name="d">The dependency object on which the resource is searched for.</param>
        /// <param name="resourceKey">The key of the resource to retrieve.</param>
        /// <returns>The object matching the specified resource key.</returns>
        public static object TryFindResource(DependencyObject d, object resourceKey)
        {
            if (d == null)
            {
                return null;
            }

            if (d is FrameworkElement element)
            {
                return element.TryFindResource(resourceKey);
            }
            else if (d is FrameworkContentElement contentElement)
            {
                return contentElement.TryFindResource(resourceKey);
            }

            return null;
        }
    }
}

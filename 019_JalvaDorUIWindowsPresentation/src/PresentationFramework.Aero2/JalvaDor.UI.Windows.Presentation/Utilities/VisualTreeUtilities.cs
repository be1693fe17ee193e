using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace JalvaDor.UI.Windows.Presentation.Utilities
{
    /// <summary>
    /// An utility class of helpful methods for navigating the visual tree and casting elements, 
    /// specifically tailored to <see cref="DependencyObject" />, <see cref="Visual" />, and <see cref="Visual3D" />.
    /// </summary>
    public static class VisualTreeUtilities
    {
        /// <summary>
        /// Finds the visual child of the given parent.
        /// </summary>
        /// <typeparam name="T">Type of expected child to search for.</typeparam>
        /// <param name="parent">The <see cref="DependencyObject"/> whose visual tree will be searched.</param>
        /// <returns>The first visual child of the specified type, or <c>null</c> if no such child exists.</returns>
        public static T GetVisualChild<T>(this DependencyObject parent) where T : class
        {
            if(parent == null || !parent.IsVisual()) return null;

            T child = null;
            DependencyObject v;

            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < numVisuals; i++)
            {
                v = VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null) child = GetVisualChild<T>(v);
                if (child != null) break;
            }
            return child;
        }

        /// <summary>
        /// Finds the specified named visual child of the given parent, if it exists.
        /// </summary>
        /// <param name="parent">The <see cref="DependencyObject"/> whose visual tree will be searched.</param>
        /// <param name="name">The <see cref="FrameworkElement.Name"/> of the child to report.</param>
        /// <returns>The visual child with the specified name, or <c>null</c> if no such child exsits.</returns>
        public static DependencyObject GetVisualChild(DependencyObject parent, string name)
        {
            if (parent == null || !parent.IsVisual()) return null;

            DependencyObject child = null;
            DependencyObject v;

            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < numVisuals; i++)
            {
                v = VisualTreeHelper.GetChild(parent, i);
                var element = v as IFrameworkInputElement;
                if (element != null && element.Name != null && element.Name.Equals(name, StringComparison.Ordinal)) 
                    return v;
                child = GetVisualChild(v, name);
                if (child != null) return child;
            }

            return null;
        }

        /// <summary>
        /// Determines whether the element is a visual child of the parent, or
        /// the two elements coincide.
        /// </summary>
        /// <param name="parent">The parent element to search.</param>
        /// <param name="child">The child element to find.</param>
        /// <returns><c>true</c> if child is a visual child or the elements are
        /// the same; otherwise <c>false</c>.</returns>
        public static bool IsChild(DependencyObject parent, DependencyObject child)
        {
            if (child == null || !child.IsVisual() || !parent.IsVisual()) return false;

            while (child != null)
            {
                if (child == parent) return true;

                child = VisualTreeHelper.GetParent(child);
            }

            return false;
        }

        /// <summary>
        /// Finds the visual parent of the given child.
        /// </summary>
        /// <typeparam name="T">Type of expected parent to search for.</typeparam>
        /// <param name="child">The <see cref="DependencyObject"/> to search for its parent.</param>       
        /// <param name="traverseLogicalTree">Include logical elements in the visual search
        /// (looks up the visual tree until it comes to a logical element, then up that tree until 
        /// a visual is found or the top is reached). <c>false</c> by default.</param>
        /// <returns>
        /// The first visual ascendant of the specified type, or <c>null</c> if no such ascendant exists.
        /// </returns>
        public static T GetVisualParent<T>(DependencyObject child, bool traverseLogicalTree = false) where T : class
        {
            if (traverseLogicalTree) child = GetNearestVisual(child);
            if (child == null || !child.IsVisual()) return null;

            var vParent = VisualTreeHelper.GetParent(child);
            if (vParent == null) return null;

            var parent = vParent as T;
            if (parent != null) return parent;

            return GetVisualParent<T>(vParent, false);
        }
        
        /// <summary>
        /// Gets the nearest visual ascendant of an element, traversing the logical tree if needed.
        /// Returns the element itself if it is visual.
        /// </summary>
        /// <param name="current">The <see cref="DependencyObject"/> whose visual ascendant will be searched for.</param>
        /// <returns>The closest visual ascendent of the <paramref name="current"/> element, including it, or
        /// <c>null</c> if no such element exists.</returns>
        public static DependencyObject GetNearestVisual(DependencyObject current)
        {
            if (current == null) return null;
            while(current != null && !current.IsVisual())
                current = LogicalTreeHelper.GetParent(current);
            return current;
        }

        /// <summary>
        /// Queries for a visual ancestor of the given element, which may be itself.
        /// </summary>
        /// <typeparam name="T">Type of acestor element to search for.</typeparam>
        /// <param name="child">The <see cref="DependencyObject"/> to search for the ancestor.</param>
        /// <returns>The ancestor <see cref="DependencyObject" />, if found, or <c>null</c> if none.</returns>
        public static T GetVisualParentOrSelf<T>(DependencyObject child) where T : class
        {
            if (child is T dependencyObject) return dependencyObject;
            return GetVisualParent<T>(child, false);
        }

        /// <summary>
        /// Determines whether an element encompasses or contains the specified element.
        /// </summary>
        /// <param name="visual">The visual object to check.</param>
        /// <param name="ancestor">The object in question who may be an ancestor.</param>
        /// <returns>True if <paramref name="ancestor"/> is an ancestor of <paramref name="visual"/> or <paramref name="ancestor"/> is <paramref name="visual"/>;
        /// otherwise, false.</returns>
        public static bool IsAncestorOfEx(this Visual visual, DependencyObject ancestor)
        {
            if (!ancestor.IsVisual()) return false;
            return visual.IsAncestorOf(ancestor);
        }

        /// <summary>
        /// Determines whether the item is a child within the tree of the element or is the element itself.
        /// </summary>
        /// <param name="visual">The visual object to check.</param>
        /// <param name="descendant">The item to evaluate as a descendant of the given element.</param>
        /// <returns>True if <paramref name="visual"/> is an ancestor of <paramref name="descendant"/> or 
        /// <paramref name="visual"/> is <paramref name="descendant"/>; otherwise, false.</returns>
        public static bool IsDescendantOfEx(this Visual visual, DependencyObject descendant)
        {
            if (!descendant.IsVisual()) return false;
            return visual.IsDescendantOf(descendant);
        }

        /// <summary>
        /// Determines whether an element encompasses or contains the specified element.
        /// </summary>
        /// <param name="visual">The visual object to check.</param>
        /// <param name="ancestor">The object in question who may be an ancestor.</param>
        /// <returns>True if <paramref name="ancestor"/> is an ancestor of <paramref name="visual"/> or <paramref name="ancestor"/> is <paramref name="visual"/>;
        /// otherwise, false.</returns>
        public static bool IsAncestorOfEx(this Visual3D visual, DependencyObject ancestor)
        {
            if (!ancestor.IsVisual()) return false;
            return visual.IsAncestorOf(ancestor);
        }

        /// <summary>
        /// Determines whether the item is a child within the tree of the element or is the element itself.
        /// </summary>
        /// <param name="visual">The visual object to check.</param>
        /// <param name="descendant">The item to evaluate as a descendant of the given element.</param>
        /// <returns>True if <paramref name="visual"/> is an ancestor of <paramref name="descendant"/> or 
        /// <paramref name="visual"/> is <paramref name="descendant"/>; otherwise, false.</returns>
        public static bool IsDescendantOfEx(this Visual3D visual, DependencyObject descendant)
        {
            if (!descendant.IsVisual()) return false;
            return visual.IsDescendantOf(descendant);
        }

        /// <summary>
        /// Determines whether the specified dependency object is a <see cref="Visual"/> or <see cref="Visual3D"/>.
        /// </summary>
        /// <param name="obj">The dependency object to check if a visual.</param>
        /// <returns><c>true</c> if the given object is a visual or <c>false</c> if it is not or is <c>null</c></returns>
        public static bool IsVisual(this DependencyObject obj)
        {
            return obj is Visual || obj is Visual3D;
        }

        /// <summary>
        /// Determines whether the mouse is within the render boundary of the specified renderable object.
        /// </summary>
        /// <remarks>Determines mouse coordinates at the time of the <see cref="MouseEventArgs"/>.</remarks>
        /// <param name="renderable">The renderable in which to test the mouse position.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> containing the mouse position.</param>
        /// <returns><c>true</c> if the mouse is within the <see cref="UIElement.RenderSize"/> of the element; otherwise <c>false</c>.</returns>
        public static bool DoesMouseHitRenderArea(this DependencyObject renderable, MouseEventArgs e)
        {
            if(!(renderable is UIElement element)) return false;
            var point = e.GetPosition(element);
            var rect = new Rect(new Point(), element.RenderSize);
            return rect.Contains(point);
        }
    }
}

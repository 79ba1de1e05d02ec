using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Stand-in for MahApps.Metro's TreeHelper: the direct children of an element.
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// The logical children of the parent, or its visual children when forced.
        /// </summary>
        public static IEnumerable<DependencyObject> GetChildObjects(this DependencyObject parent, bool forceUsingTheVisualTreeHelper = false)
        {
            if (parent == null)
            {
                yield break;
            }
            if (!forceUsingTheVisualTreeHelper && (parent is FrameworkElement || parent is FrameworkContentElement))
            {
                foreach (var child in LogicalTreeHelper.GetChildren(parent))
                {
                    if (child is DependencyObject dependencyObject)
                    {
                        yield return dependencyObject;
                    }
                }
            }
            else if (parent is Visual)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
            }
        }
    }
}

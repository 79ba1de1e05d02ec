/*
 * Lists every FrameworkElement below a given element in the visual tree, lazily and without
 * recursion, yielding each element before its own descendants. For example, with children A
 * (holding A1) and B it yields A, A1, B.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls; 

namespace ColouredProgressBar
{
    public static class VisualTreeHelperExtension
    {
        /// <summary>
        /// Finds all visual descendants.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>IEnumerable&lt;FrameworkElement&gt;.</returns>
        public static IEnumerable<FrameworkElement> FindAllVisualDescendants(this FrameworkElement parent)
        {
            if (parent == null) yield break;

            // Each frame holds an element whose children are still being walked and the child
            // index reached in it; this explicit stack takes the place of recursion.
            var stack = new Stack<StackElement>();
            var i = 0;
            while (true)
            {
                if (i < VisualTreeHelper.GetChildrenCount(parent))
                {
                    var child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                    if (child != null)
                    {
                        // The child is yielded before its subtree is entered, which gives the
                        // pre-order result.
                        yield return child;

                        stack.Push(new StackElement { Element = parent, Position = i });
                        parent = child;
                        i = 0;
                    }
                    else
                    {
                        // Children that are not FrameworkElements are passed over, and nothing
                        // below them is visited.
                        i++;
                    }
                }
                else
                {
                    if (stack.Count == 0) yield break;

                    // Once an element's children are done, the walk returns to its parent and
                    // carries on from the next sibling.
                    var x = stack.Pop();
                    parent = x.Element;
                    i = x.Position;
                    i++;
                }
            }
        }

        /// <summary>
        /// Struct StackElement
        /// </summary>
        private struct StackElement
        {
            /// <summary>
            /// Gets or sets the element.
            /// </summary>
            /// <value>The element.</value>
            public FrameworkElement Element { get; set; }

            /// <summary>
            /// Gets or sets the position.
            /// </summary>
            /// <value>The position.</value>
            public int Position { get; set; }
        }
    }
}

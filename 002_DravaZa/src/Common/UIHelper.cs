using System.Windows;
using System.Windows.Media;

namespace DravaZa.Common
{
    public static class UIHelper
    {
        /// <summary>
        /// The first descendant of type T, outer before nested; null when there is none.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            var queue = new Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                for (int index = 0; index < VisualTreeHelper.GetChildrenCount(current); index++)
                {
                    var child = VisualTreeHelper.GetChild(current, index);
                    if (child is T match)
                    {
                        return match;
                    }
                    queue.Enqueue(child);
                }
            }

            return null;
        }

        /// <summary>
        /// The nearest ancestor of type T; null when there is none.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && parent is not T)
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }
    }
}

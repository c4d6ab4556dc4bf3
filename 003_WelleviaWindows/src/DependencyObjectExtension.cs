/*
 * Walks up the visual tree, starting with the element itself, and returns the first T that passes
 * the predicate, or null once past the root.
 */
using System.Windows;
using System.Windows.Media;

namespace Wellevia.Windows
{
    public static class DependencyObjectExtension
	{
		/// <summary>
		/// http://stackoverflow.com/a/1759768
		/// </summary>
		public static T FindVisualParent<T>(this DependencyObject element)
			where T : DependencyObject
		{
			return FindVisualParent<T>(element, (_) => true);
		}
		public static T FindVisualParent<T>(this DependencyObject element, System.Func<T, bool> predicate)
			where T : DependencyObject
		{
			// Because the start element is tested first, calling this on a T returns that element.
			while (element != null)
			{
				var parent = element as T;
				if (parent != null && predicate(parent))
					return parent;
				element = VisualTreeHelper.GetParent(element);
			}
			return default(T);
		}
    }
}

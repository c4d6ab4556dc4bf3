/*
 * Geometry helpers for framework elements: a mouse-over test based on the screen cursor position,
 * and a child's bounds in an ancestor's coordinates.
 */
using System.Windows;

namespace Wellevia.Windows
{
    public static class FrameworkElementExtension
    {
        /// <summary>
        /// http://stackoverflow.com/a/13873502
        /// </summary>
        public static bool IsMouseOver(this FrameworkElement element)
        {
            if (!element.IsVisible)
                return false;

            // The cursor position comes from Windows Forms, independent of WPF mouse events or
            // capture.
            var dr = System.Windows.Forms.Control.MousePosition;
            var point = new Point(dr.X, dr.Y);

            // In element-local coordinates the point is tested against 0 to ActualWidth and 0 to
            // ActualHeight, with the right and bottom edges excluded.
            point = element.PointFromScreen(point);
            return point.X >= 0 && point.X < element.ActualWidth && point.Y >= 0 && point.Y < element.ActualHeight;
        }

        public static Rect GetChildBounds(this FrameworkElement element, FrameworkElement childElement)
        {
            // Only the child's origin is translated; the size is taken from its ActualWidth and
            // ActualHeight as they are.
            var topLeft = childElement.TranslatePoint(new Point(0, 0), element);
            return new Rect(topLeft.X, topLeft.Y, childElement.ActualWidth, childElement.ActualHeight);
        }
    }
}

/*
 * Builds a FormattedText for a string in the control's font family, style, weight, stretch, size,
 * foreground and flow direction, using the current thread's culture.
 */
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;

namespace Wellevia.Windows {
	public static class ControlExtension {
		public static FormattedText GetFormattedText( this Control control, string text ) {
			return new FormattedText( text, Thread.CurrentThread.CurrentCulture, control.FlowDirection,
									  new Typeface( control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch ),
									  control.FontSize, control.Foreground );
		}
	}
}

/*
 * A headered content control whose IsExpanded dependency property binds two-way by default and
 * raises the bubbling IsExpandedChanged routed event whenever its value changes. Ancestors can
 * therefore react to any item expanding or collapsing with one handler instead of subscribing to
 * each item.
 */
using System.Windows;
using System.Windows.Controls;

namespace Wellevia.Windows.Controls
{
    public class MultiTabItem : HeaderedContentControl
    {
        static MultiTabItem()
        {
            // Points default style lookup at this type, so the theme's MultiTabItem style applies
            // instead of HeaderedContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiTabItem), new FrameworkPropertyMetadata(typeof(MultiTabItem)));
        }

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(MultiTabItem),
            new FrameworkPropertyMetadata((d, e) => ((MultiTabItem)d).OnIsExpandedChanged()) { BindsTwoWayByDefault = true });

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public static readonly RoutedEvent IsExpandedChangedEvent = EventManager.RegisterRoutedEvent("IsExpandedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiTabItem));

        /// <summary>
        /// Runs from the property-changed callback, so the event fires only when the stored value
        /// really changes, not on setting an equal value.
        /// </summary>
        private void OnIsExpandedChanged()
        {
            RaiseEvent(new RoutedEventArgs(IsExpandedChangedEvent));
        }

        public event RoutedEventHandler IsExpandedChanged
        {
            add { AddHandler(IsExpandedChangedEvent, value); }
            remove { RemoveHandler(IsExpandedChangedEvent, value); }
        }
    }
}

/*
 * Turns a TreeViewItem into a left margin that grows with its nesting depth: it counts the item's
 * TreeViewItem ancestors and multiplies by the item's ActualHeight.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Wellevia.Windows.Converters
{
    class TreeListViewItemToIndentConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            TreeViewItem item = value as TreeViewItem;
            Int32 level = 0;
            if ( item != null )
            {
                for ( TreeViewItem parent = ItemsControl.ItemsControlFromItemContainer( item ) as TreeViewItem;
                    parent != null; parent = ItemsControl.ItemsControlFromItemContainer( parent ) as TreeViewItem ) { level++; }
            }
            // For example, an item two levels deep with ActualHeight 20 gets Thickness(40,0,0,0);
            // any value that is not a TreeViewItem gets zero.
            return new Thickness( item != null ? level * item.ActualHeight : 0, 0, 0, 0 );
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}

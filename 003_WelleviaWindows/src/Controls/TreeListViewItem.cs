using System.Windows;
using System.Windows.Controls;

namespace Wellevia.Windows.Controls
{
    /// <summary>
    /// One row of a TreeListView. Its own children are TreeListViewItems too, so every level
    /// takes the row template from the theme dictionary.
    /// </summary>
    public class TreeListViewItem : TreeViewItem
    {
        static TreeListViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewItem), new FrameworkPropertyMetadata(typeof(TreeListViewItem)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is TreeListViewItem);
        }
    }
}

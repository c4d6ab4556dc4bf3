using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
namespace Wellevia.Windows.Controls
{
    public class TreeListView : TreeView
    {
        private GridViewColumnCollection m_Columns = new GridViewColumnCollection();
 
        public TreeListView()
        {
            this.Loaded +=
                new RoutedEventHandler(TreeListView_Loaded);
        }
 
        static TreeListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), new FrameworkPropertyMetadata(typeof(TreeListView)));
        }
 
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }
 
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is TreeListViewItem);
        }
 
        public GridViewColumnCollection Columns
        {
            get
            {
                return m_Columns;
            }
        }
 
        internal BindingBase FirstColumnBinding;
 
        void TreeListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Needs at least one column, or the indexer throws. The first column's
            // DisplayMemberBinding is kept in FirstColumnBinding and then cleared, because
            // DisplayMemberBinding takes precedence over CellTemplate and would hide the template.
            // A later Loaded finds it cleared and keeps the binding saved before.
            GridViewColumn col = m_Columns[0];
            FirstColumnBinding = col.DisplayMemberBinding ?? FirstColumnBinding;
            col.DisplayMemberBinding = null;
            col.CellTemplate = (DataTemplate)FindResource("FirstColumnCellTemplate");
 
            // A NaN width means auto-size. Here it is fixed to the measured width plus 30.
            if (Double.IsNaN(col.Width))
            {
                col.Width = col.ActualWidth + 30;
            }
        }
    }
 
}

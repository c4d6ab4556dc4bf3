using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Wellevia.Windows.Controls.Generic
{
	public partial class TreeListViewDictionary : ResourceDictionary
    {
		/// <summary>
		/// Generic.xaml creates this dictionary by its type, so the content is loaded here.
		/// </summary>
		public TreeListViewDictionary()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs once per cell when it loads. Tag holds the enclosing TreeListView, found through
		/// the RelativeSource binding in the template. When FirstColumnBinding is null, the cell's
		/// text stays unset.
		/// </summary>
		private void FirstColumnCell_Loaded(object sender, RoutedEventArgs e)
		{
			var firstCell = (TextBlock)sender;
			var control = (TreeListView)firstCell.Tag;
			if (control.FirstColumnBinding != null)
				firstCell.SetBinding(TextBlock.TextProperty, control.FirstColumnBinding);
			// The indent is worked out from the row's ActualHeight, which is known only now that
			// the row has been laid out.
			BindingOperations.GetBindingExpression((FrameworkElement)firstCell.Parent, FrameworkElement.MarginProperty).UpdateTarget();
		}
	}
}

using System.Windows;
using System.Windows.Controls;

namespace Wellevia.Windows.Controls.Generic
{
	public partial class TreeListViewDictionary : ResourceDictionary
    {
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
		}
	}
}

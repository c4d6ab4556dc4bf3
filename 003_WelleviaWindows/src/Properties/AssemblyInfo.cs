using System.Windows;

// Default styles of TreeListView, TreeListViewItem and MultiTabItem are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

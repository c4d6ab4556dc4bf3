/*
 * A UniformGrid whose cells are ContentPresenter children sized by a GridPanelLayout. Setting
 * GridLayout copies its Rows and Columns and grows or trims the children to its Cells count, and
 * each new cell gets CellTemplate. Setting MaximizedCell to the root element of one cell's content
 * shows only that cell in a 1×1 grid; clearing it restores the layout's rows, columns and
 * visibility. VisualGridLayout holds what is currently shown: GridLayout, or
 * GridPanelLayout.Default while a cell is maximized. Each of these changes raises its own bubbling
 * routed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;

namespace Wellevia.Windows.Controls {
	public class GridPanel : UniformGrid {
		public static readonly DependencyProperty GridLayoutProperty =
			DependencyProperty.Register( "GridLayout", typeof( GridPanelLayout ), typeof( GridPanel ),
				new PropertyMetadata( ( d, e ) => ( ( GridPanel ) d ).OnGridLayoutChanged( ( GridPanelLayout ) e.NewValue, ( GridPanelLayout ) e.OldValue ) ) );

		public static readonly DependencyProperty CellTemplateProperty =
			DependencyProperty.Register( "CellTemplate", typeof( DataTemplate ), typeof( GridPanel ),
				new PropertyMetadata( ( d, e ) => ( ( GridPanel ) d ).OnCellTemplateChanged( ( DataTemplate ) e.NewValue ) ) );

		public static readonly DependencyProperty MaximizedCellProperty =
			DependencyProperty.Register( "MaximizedCell", typeof( FrameworkElement ), typeof( GridPanel ),
				new PropertyMetadata( ( d, e ) => ( ( GridPanel ) d ).OnMaximizedCellChanged( ( FrameworkElement ) e.NewValue ) ) );

		/// <summary>
		/// Registered read-only, so only this class can set the value through the key; other code
		/// reads it through VisualGridLayoutProperty.
		/// </summary>
		private static readonly DependencyPropertyKey VisualGridLayoutPropertyKey =
			DependencyProperty.RegisterReadOnly( "VisualGridLayout", typeof( GridPanelLayout ), typeof( GridPanel ),
				new PropertyMetadata( ( d, e ) => ( ( GridPanel ) d ).OnVisualGridLayoutChanged( ( GridPanelLayout ) e.NewValue, ( GridPanelLayout ) e.OldValue ) ) );

		public static readonly DependencyProperty VisualGridLayoutProperty = VisualGridLayoutPropertyKey.DependencyProperty;

		public static readonly RoutedEvent GridLayoutChangedEvent =
			EventManager.RegisterRoutedEvent( "GridLayoutChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( GridPanel ) );

		public static readonly RoutedEvent MaximizedCellChangedEvent =
			EventManager.RegisterRoutedEvent( "MaximizedCellChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( GridPanel ) );

		public static readonly RoutedEvent VisualGridLayoutChangedEvent =
			EventManager.RegisterRoutedEvent( "VisualGridLayoutChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( GridPanel ) );


		private void OnGridLayoutChanged( GridPanelLayout newValue, GridPanelLayout oldValue ) {
			if ( newValue != oldValue ) {
				if ( newValue != null ) {
					Rows = newValue.Rows;
					Columns = newValue.Columns;
					// A positive count means cells are added and a negative one means cells are
					// trimmed. For example, Cells 6 with 4 children adds 2, and Cells 4 with 6
					// children removes 2.
					Int32 countToAdd = newValue.Cells - Children.Count;
					if ( countToAdd > 0 ) {
						for ( Int32 i = 0; i < countToAdd; i++ ) {
							ContentPresenter cell = new ContentPresenter();
							cell.ContentTemplate = CellTemplate;
							Children.Add( cell );
						}
					} else if ( countToAdd < 0 ) {
						countToAdd = -countToAdd;
						// Removes from index Cells to the end, so the first Cells presenters and
						// their content are kept.
						Children.RemoveRange( newValue.Cells, countToAdd );
					}
				} else {
					Rows = 0;
					Columns = 0;
					Children.Clear();
				}
				RaiseEvent( new RoutedEventArgs( GridLayoutChangedEvent ) );
			}
			// Any maximized cell is cleared on a layout change. If one was set,
			// OnMaximizedCellChanged restores rows, columns and visibility before VisualGridLayout
			// is synced below.
			MaximizedCell = null;
			VisualGridLayout = GridLayout;
		}

		private void OnCellTemplateChanged( DataTemplate cellTemplate ) {
			// Every child must be a ContentPresenter, because the foreach cast throws otherwise.
			// All cells, old and new, get the new template.
			foreach ( ContentPresenter cell in Children ) {
				cell.ContentTemplate = cellTemplate;
			}
		}

		private void OnMaximizedCellChanged( FrameworkElement cell ) {
			if ( cell != null ) {
				Rows = 1;
				Columns = 1;
				foreach ( ContentPresenter item in Children ) {
					// A presenter that has not built its content has no visual child.
					// ApplyTemplate forces it to build one, so the check below can compare its
					// root element with cell.
					if ( System.Windows.Media.VisualTreeHelper.GetChildrenCount( item ) == 0 ) {
						item.ApplyTemplate();
					}
					// Only the presenter whose first visual child is cell stays visible. If no
					// presenter matches, all cells collapse.
					item.Visibility = System.Windows.Media.VisualTreeHelper.GetChildrenCount( item ) > 0 &&
						System.Windows.Media.VisualTreeHelper.GetChild( item, 0 ) == cell ? Visibility.Visible : Visibility.Collapsed;
				}
				VisualGridLayout = GridPanelLayout.Default;
			} else {
				// With no layout, Rows and Columns of 0 let UniformGrid size itself from the child
				// count.
				Rows = GridLayout != null ? GridLayout.Rows : 0;
				Columns = GridLayout != null ? GridLayout.Columns : 0;
				foreach ( ContentPresenter item in Children ) {
					item.Visibility = Visibility.Visible;
				}
				VisualGridLayout = GridLayout;
			}
			// Raised on every change of MaximizedCell, including setting it back to null.
			RaiseEvent( new RoutedEventArgs( MaximizedCellChangedEvent ) );
		}

		private void OnVisualGridLayoutChanged( GridPanelLayout newValue, GridPanelLayout oldValue ) {
			if ( newValue != oldValue ) {
				RaiseEvent( new RoutedEventArgs( VisualGridLayoutChangedEvent ) );
			}
		}


		public GridPanelLayout GridLayout {
			get { return ( GridPanelLayout ) GetValue( GridLayoutProperty ); }
			set { SetValue( GridLayoutProperty, value ); }
		}

		public DataTemplate CellTemplate {
			get { return ( DataTemplate ) GetValue( CellTemplateProperty ); }
			set { SetValue( CellTemplateProperty, value ); }
		}

		public FrameworkElement MaximizedCell {
			get { return ( FrameworkElement ) GetValue( MaximizedCellProperty ); }
			set { SetValue( MaximizedCellProperty, value ); }
		}

		public GridPanelLayout VisualGridLayout {
			get { return ( GridPanelLayout ) GetValue( VisualGridLayoutProperty ); }
			private set { SetValue( VisualGridLayoutPropertyKey, value ); }
		}

		public event RoutedEventHandler GridLayoutChanged {
			add { AddHandler( GridLayoutChangedEvent, value ); }
			remove { RemoveHandler( GridLayoutChangedEvent, value ); }
		}

		public event RoutedEventHandler MaximizedCellChanged {
			add { AddHandler( MaximizedCellChangedEvent, value ); }
			remove { RemoveHandler( MaximizedCellChangedEvent, value ); }
		}

		public event RoutedEventHandler VisualGridLayoutChanged {
			add { AddHandler( VisualGridLayoutChangedEvent, value ); }
			remove { RemoveHandler( VisualGridLayoutChangedEvent, value ); }
		}

		/// <summary>
		/// Nothing runs until the result is enumerated. It yields the root element of each
		/// presenter's content, forcing templates as needed, and skips presenters that still have
		/// no child; the cast throws if a root is not a T.
		/// </summary>
		public IEnumerable<T> GetCells<T>() where T : FrameworkElement {
			foreach ( ContentPresenter item in Children ) {
				if ( System.Windows.Media.VisualTreeHelper.GetChildrenCount( item ) == 0 ) {
					item.ApplyTemplate();
				}
				if ( System.Windows.Media.VisualTreeHelper.GetChildrenCount( item ) > 0 ) {
					yield return ( T ) System.Windows.Media.VisualTreeHelper.GetChild( item, 0 );
				}
			}
		}
	}
}

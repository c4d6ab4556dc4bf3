/*
 * A WPF user control that holds a Color in a dependency property, which binds two-way by default
 * and defaults to black. Each change of that property repaints ColorRectangle and raises the
 * bubbling SelectedColorChanged routed event. The button opens a Windows Forms colour dialog that
 * starts from the current fill, and the chosen colour is written back through SelectedColor. A
 * change of IsEnabled repaints the rectangle, and while the control is disabled the rectangle
 * shows the system control brush in place of the colour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Wellevia.Windows.Controls
{
    /// <summary>
    /// Interaction logic for ColorSelector.xaml
    /// </summary>
    [Localizability(LocalizationCategory.Ignore)]
    public partial class ColorSelector : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty;

        public static readonly RoutedEvent SelectedColorChangedEvent;

        static ColorSelector()
        {
            SelectedColorChangedEvent = EventManager.RegisterRoutedEvent
                ("SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorSelector));
            var metadata = new FrameworkPropertyMetadata(Colors.Black, (d, e) => ((ColorSelector)d).OnSelectedColorChanged((Color)e.NewValue))
            {
                BindsTwoWayByDefault = true
            };
            SelectedColorProperty = DependencyProperty.Register(
                "SelectedColor", typeof(Color), typeof(ColorSelector), metadata);
        }

        public ColorSelector()
        {
            InitializeComponent();
        }

        private void OnSelectedColorChanged(Color newValue)
        {
            // While disabled, the colour is only hidden and SelectedColor keeps it, so re-enabling
            // restores the fill.
            ColorRectangle.Fill = IsEnabled ? new SolidColorBrush(newValue) : SystemColors.ControlBrush;
            // Also raised from IsEnabledChanged, so handlers can get this event when the colour
            // itself did not change.
            RaiseEvent(new RoutedEventArgs(SelectedColorChangedEvent));
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { this.SetValue(SelectedColorProperty, value); }
        }

        public event RoutedEventHandler SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var cd = new System.Windows.Forms.ColorDialog();
            // The as cast gives null when the fill is not a SolidColorBrush, and then the dialog
            // opens with its own default colour.
            var srcColor = ColorRectangle.Fill as SolidColorBrush;
            if (srcColor != null)
            {
                cd.Color = System.Drawing.Color.FromArgb(
                    srcColor.Color.A,
                    srcColor.Color.R,
                    srcColor.Color.G,
                    srcColor.Color.B);
            }
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Setting the property runs the change callback, which repaints and raises the
                // event, but only if the new colour differs from the old one.
                SelectedColor = Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);
            }
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnSelectedColorChanged(SelectedColor);
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Passes focus on to the inner Button when the control itself is focused and no
            // element holds keyboard focus.
            if (Keyboard.FocusedElement == null)
                Keyboard.Focus(Button);
        }


    }
}

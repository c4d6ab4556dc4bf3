/*
 * Runs the main viewer window: it loads a DICONDE file into ImageControl, either from the first
 * command-line argument or from an open dialog, and drives the control's display operations from
 * toolbar buttons. Brightness and contrast sliders map onto the image LUT's Center and Width as
 * inverted percentages of its Max, and UpdateLutSliders copies the LUT back into the sliders
 * without re-triggering their handlers. Window size is restored from Settings on construction and
 * written back on close, and Settings saves it at application exit.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using Leadtools.Dicom;
using Wellevia.Dicom;

namespace Wellevia.NdtView
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Restores the size stored by Window_Closed in an earlier session, or 600 by 600 by
            // default.
            this.Width = Properties.Settings.Default.MainWindowWidth;
            this.Height = Properties.Settings.Default.MainWindowHeight;
        }

        private void Window_Closed(object sender, EventArgs e) {
            Properties.Settings.Default.MainWindowWidth = this.Width;
            Properties.Settings.Default.MainWindowHeight = this.Height;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            Application.Current.MainWindow.Close();

            string[] args = Environment.GetCommandLineArgs();
            // args[0] is the program path, so args[1] is the first real argument; any further
            // arguments are ignored.
            if (args.Length > 1) {
                OpenFile(args[1]);
            }
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "DICONDE Files (*.dcm)|*.dcm|All Files (*.*)|*.*";
            if (dialog.ShowDialog() == true) {
                OpenFile(dialog.FileName);
            }
        }

        private void OpenFile(string filePath) {
            // The current image is disposed before loading, so if the new file fails the control
            // is left with no image.
            if (ImageControl.Image != null) {
                ImageControl.Image.Dispose();
                ImageControl.Image = null;
            }

            DicomDataSet dataSet = new DicomDataSet();
            // A failure in Load or in the ImageContainer constructor disposes the data set, shows
            // the message and returns before the sliders are updated or the control bars are
            // enabled.
            try {
                dataSet.Load(filePath);
                ImageControl.Image = new ImageContainer(dataSet);
            } catch (Exception x) {
                dataSet.Dispose();
                MessageBox.Show(x.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            UpdateLutSliders();
            ControlBarPanel.IsEnabled = true;
            ControlBarPanel2.IsEnabled = true;
        }

        private void UpdateLutSliders() {
            // Handlers are detached while the values are set so the sliders do not write back into
            // the LUT, then reattached.
            BrightnessSlider.ValueChanged -= BrightnessSlider_ValueChanged;
            ContrastSlider.ValueChanged -= ContrastSlider_ValueChanged;

            if (ImageControl.Image != null) {
                ImageLutEx lut = ImageControl.Image.Lut;
                // Inverse of the slider handlers: with Max 1000 and Center 500 the slider reads
                // 50, and a higher slider value means a lower Center.
                BrightnessSlider.Value = 100 - (lut.Center * 100 / lut.Max);
                ContrastSlider.Value = 100 - (lut.Width * 100 / lut.Max);
            }
            else {
                BrightnessSlider.Value = 0;
                ContrastSlider.Value = 0;
            }

            BrightnessSlider.ValueChanged += BrightnessSlider_ValueChanged;
            ContrastSlider.ValueChanged += ContrastSlider_ValueChanged;
        }

        private void BrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (ImageControl.Image == null) {
                return;
            }

            ImageLutEx lut = ImageControl.Image.Lut;
            // The slider is inverted: with Max 1000, slider 30 gives Center (100 - 30) * 1000 /
            // 100 = 700.
            lut.Center = (int)(100 - BrightnessSlider.Value) * lut.Max / 100;
            ImageControl.UpdateLut();
        }

        private void ContrastSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (ImageControl.Image == null) {
                return;
            }

            ImageLutEx lut = ImageControl.Image.Lut;
            // Same inverted mapping for the window width: slider 80 with Max 1000 gives Width 200.
            lut.Width = (int)(100 - ContrastSlider.Value) * lut.Max / 100;
            ImageControl.UpdateLut();
        }

        private void InvertButton_Click(object sender, RoutedEventArgs e) {
            ImageControl.InvertImage();
        }

        private void MagnifierCheckBox_Click(object sender, RoutedEventArgs e) {
            ImageControl.InteractiveMode = (MagnifierCheckBox.IsChecked == true) ?
                ImageControlInteractiveMode.Magnify : ImageControlInteractiveMode.None;
        }

        private void ZoomInButton_Click(object sender, RoutedEventArgs e) {
            ImageControl.ZoomImage(true, 50);
        }

        private void ZoomOutButton_Click(object sender, RoutedEventArgs e) {
            ImageControl.ZoomImage(false, 50);
        }

        private void RotateCounterButton_Click(object sender, RoutedEventArgs e) {
            ImageControl.RotateImage(false);
        }

        private void RotateButton_Click(object sender, RoutedEventArgs e) {
            ImageControl.RotateImage(true);
        }

        private void FlipHorizontalButton_Click(object sender, RoutedEventArgs e) {
            ImageControl.FlipImage(true);
        }

        private void FlipVerticalButton_Click(object sender, RoutedEventArgs e) {
            ImageControl.FlipImage(false);
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e) {
            ImageControl.ResetImage();
            // Reloads the sliders from whatever LUT ResetImage leaves, so they match the displayed
            // image.
            UpdateLutSliders();
        }

        private void DicomTagsButton_Click(object sender, RoutedEventArgs e) {
            if (ImageControl.Image == null) {
                return;
            }

            DicomTagsWindow window = new DicomTagsWindow();
            window.Owner = this;
            // Passes the loaded image's data set to the tag window, shown modally over this
            // window.
            window.DicomDataSet = ImageControl.Image.DicomDataSet;
            window.ShowDialog();
        }

        private void ImageControl_InteractiveModeChanged(object sender, EventArgs e) {
            // Keeps the check box in step when the mode changes without a click on it.
            MagnifierCheckBox.IsChecked = ImageControl.InteractiveMode == ImageControlInteractiveMode.Magnify;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            System.Diagnostics.Process.Start("http://" + App.VersionInfo.CompanyWeb);
        }
    }
}

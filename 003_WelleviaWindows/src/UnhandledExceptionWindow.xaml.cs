/*
 * Shows an unhandled exception in a dialog, bound through DataContext; the caller reads
 * DialogResult (true means abort, false means ignore) and may handle Send, whose presence also
 * decides whether the send button is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Wellevia.Windows {

    public partial class UnhandledExceptionWindow: Window {

        public UnhandledExceptionWindow() {
            InitializeComponent();
        }
        /// <summary>
        /// Stored as the DataContext so XAML bindings see it; a DataContext of another type makes
        /// the getter's cast throw.
        /// </summary>
        public Exception Exception {
            get { return (Exception)DataContext; }
            set { DataContext = value; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Checked only at load, so Send handlers must be attached before showing.
            SendButton.Visibility = Send != null ? Visibility.Visible : Visibility.Collapsed;
        }
        private void AbortButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }
        private void IgnoreButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }
        private void CopyButton_Click(object sender, RoutedEventArgs e) {
            // Requires Exception to be set; otherwise this throws.
            Clipboard.SetDataObject(Exception.Message + Environment.NewLine + Exception.StackTrace);
        }

        private void SendButton_Click(object sender, RoutedEventArgs e) {
            OnSend(EventArgs.Empty);
        }
        public event EventHandler Send;
        protected virtual void OnSend(EventArgs e) {
            if(Send != null) Send(this, e);
        }
    }
}

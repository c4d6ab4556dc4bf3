/*
 * Shows the intro window, which closes itself when its Next button is clicked.
 */
using System.Windows;


namespace Wellevia.NdtView
{
    /// <summary>
    /// IntroWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class IntroWindow : Window
    {
        public IntroWindow()
        {
            InitializeComponent();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}

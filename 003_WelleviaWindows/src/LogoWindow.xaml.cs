using System.Windows;
using System.Windows.Media;

namespace Wellevia.Windows
{
    /// <summary>
    /// Borderless splash window showing Image and the version of VersionInfo. It is the first
    /// window the application shows, so MainWindow closes it as Application.MainWindow once loaded.
    /// </summary>
    public partial class LogoWindow : Window
    {
        public LogoWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stored as DataContext so the XAML binding reads Version from it.
        /// </summary>
        public VersionInfo VersionInfo
        {
            get { return (VersionInfo)DataContext; }
            set { DataContext = value; }
        }

        public ImageSource Image
        {
            get { return LogoImage.Source; }
            set { LogoImage.Source = value; }
        }
    }
}

/*
 * Lazily loads version information from an XML file beside the executable and caches it in a
 * static field. At startup the app shows a splash with that version information and a logo, then
 * holds it for three seconds. It may then show an intro dialog, depending on a launch counter in
 * the settings. Next it unlocks the DICOM support of the imaging toolkit, starts the DICOM engine
 * and switches the current directory to a Samples folder. On exit it shuts the engine down,
 * pairing with that startup call.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Wellevia.Imaging;
using Wellevia.NdtView.Properties;
using Wellevia.Windows;
using Leadtools;
using Leadtools.Dicom;

namespace Wellevia.NdtView
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
        private static VersionInfo m_VersionInfo;

        public static VersionInfo VersionInfo
        {
            get
            {
                // Created and loaded only on first access; later reads return the same cached
                // instance.
                if (m_VersionInfo == null)
                {
                    m_VersionInfo = new VersionInfo();
                    // The path is built from the base directory, not the current one, so it stays
                    // right after startup changes the current directory.
                    m_VersionInfo.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NdtView.VersionInfo.config.xml"));
                }
                return m_VersionInfo;
            }
        }

        /// <summary>
        /// アプリケーション起動時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Splash
            var window = new LogoWindow();
            window.VersionInfo = VersionInfo;
            window.Image = new BitmapImage(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,  "Logo.png")));
            window.Show();
            // Renders the splash, then blocks the UI thread for three seconds while it is shown.
            window.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
            Thread.Sleep(3000);

            // 指定回数未満起動時は、IntroWindow 起動
            if (++Settings.Default.IntroCount <= Settings.Default.MaxIntroCount)
            {
                // The counter is incremented before the comparison on every launch. With a counter
                // starting at 0 and a maximum of 3, it reaches 1, 2 and 3 on the first three
                // launches, so the intro shows then and is skipped from the fourth launch on.
                var introWindow = new IntroWindow();
                // ShowDialog blocks, so engine startup waits until the intro is closed.
                introWindow.ShowDialog();
            }

            // Leadtools 初期化
            RasterSupport.Unlock(RasterSupportType.Dicom, "YOUR_LICENSE_KEY");
            // Runs after the unlock call; Application_Exit calls Shutdown to match.
            DicomEngine.Startup();

            // 開くフォルダーを設定
            Directory.SetCurrentDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples"));
        }

        /// <summary>
        /// アプリケーション終了時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            DicomEngine.Shutdown();
        }
    }
}

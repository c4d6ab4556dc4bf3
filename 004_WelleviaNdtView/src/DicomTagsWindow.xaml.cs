/*
 * Window that shows a DICOM dataset through an embedded tags control. It restores its size and the
 * number column width from user settings when built, and copies them back when closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Leadtools;
using Leadtools.Dicom;

namespace Wellevia.NdtView
{
	/// <summary>
	/// DicomTagsWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class DicomTagsWindow : Window
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DicomTagsWindow()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because the control only exists after it.
			this.DicomTagsControl.NumberColumnWidth = Properties.Settings.Default.DicomTagNumberColumnWidth;
			this.Width = Properties.Settings.Default.DicomTagsWindowWidth;
			this.Height = Properties.Settings.Default.DicomTagsWindowHeight;
		}

		/// <summary>
		/// Windowを閉じたとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Closed(object sender, EventArgs e)
		{
			// Copied back on close so the next window created opens at the same size and column
			// width.
			Properties.Settings.Default.DicomTagNumberColumnWidth = this.DicomTagsControl.NumberColumnWidth;
			Properties.Settings.Default.DicomTagsWindowWidth = this.Width;
			Properties.Settings.Default.DicomTagsWindowHeight = this.Height;
		}

		/// <summary>
		/// 表示するDICOMデータセット
		/// </summary>
		public DicomDataSet DicomDataSet
		{
			get
			{
				return this.DicomTagsControl.DicomDataSet;
			}
			set
			{
				// Handed straight to the control; the window keeps no reference of its own.
				this.DicomTagsControl.DicomDataSet = value;
			}
		}

		/// <summary>
		/// Closeボタン
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Wellevia.Imaging;

namespace Wellevia.NdtView
{
    /// <summary>
    /// マウス操作モード
    /// </summary>
    public enum ImageControlInteractiveMode
    {
        None,
        Magnify,
    }

    /// <summary>
    /// Wellevia.Imaging.ImageViewer を WPF 上に表示するコントロール
    /// </summary>
    public class ImageControl : WindowsFormsHost
    {
        private ImageViewer m_Viewer = new ImageViewer();
        private MagnifierControl m_Magnifier = new MagnifierControl();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImageControl()
        {
            // The loupe lives inside the viewer and is shown only while the left button is held
            // in Magnify mode.
            m_Magnifier.Size = new Size(200, 200);
            m_Magnifier.ZoomFactor = 2;
            m_Magnifier.Visible = false;
            m_Viewer.Controls.Add(m_Magnifier);
            m_Viewer.MouseDown += m_Viewer_MouseDown;
            m_Viewer.MouseMove += m_Viewer_MouseMove;
            m_Viewer.MouseUp += m_Viewer_MouseUp;
            this.Child = m_Viewer;
        }

        private ImageContainer m_Image;

        /// <summary>
        /// 表示する画像
        /// </summary>
        public ImageContainer Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
                m_Viewer.Image = (m_Image != null) ? m_Image.Image : null;
                if (m_Image != null)
                {
                    UpdateTransform();
                    UpdateLut();
                }
            }
        }

        /// <summary>
        /// 画像の LUT を表示に反映する
        /// </summary>
        public void UpdateLut()
        {
            // The container's LUT is changed in place, so the viewer gets a copy; its setter then
            // sees a different value and repaints.
            if (m_Image != null)
            {
                m_Viewer.Lut = m_Image.Lut.Clone();
            }
        }

        private void UpdateTransform()
        {
            m_Viewer.Transform = m_Image.Transform;
        }

        /// <summary>
        /// 白黒反転
        /// </summary>
        public void InvertImage()
        {
            if (m_Image == null)
            {
                return;
            }
            m_Image.Lut.Inversion = !m_Image.Lut.Inversion;
            UpdateLut();
        }

        /// <summary>
        /// 拡大・縮小
        /// </summary>
        /// <param name="zoomIn"></param>
        /// <param name="percent"></param>
        public void ZoomImage(bool zoomIn, int percent)
        {
            if (m_Image == null)
            {
                return;
            }
            // Zooming out divides by the same factor zooming in multiplies with, so one step in
            // and one out return to the same scale.
            float factor = (100 + percent) / 100.0f;
            ImageTransform transform = m_Image.Transform;
            transform.ScaleFactor = zoomIn ? transform.ScaleFactor * factor : transform.ScaleFactor / factor;
            m_Image.Transform = transform;
            UpdateTransform();
        }

        /// <summary>
        /// 90度回転
        /// </summary>
        /// <param name="clockwise"></param>
        public void RotateImage(bool clockwise)
        {
            if (m_Image == null)
            {
                return;
            }
            ImageTransform transform = m_Image.Transform;
            transform.Rotation += clockwise ? 1 : -1;
            m_Image.Transform = transform;
            UpdateTransform();
        }

        /// <summary>
        /// 反転
        /// </summary>
        /// <param name="horizontal"></param>
        public void FlipImage(bool horizontal)
        {
            if (m_Image == null)
            {
                return;
            }
            ImageTransform transform = m_Image.Transform;
            if (horizontal)
            {
                transform.FlipHorizontal();
            }
            else
            {
                transform.FlipVertical();
            }
            m_Image.Transform = transform;
            UpdateTransform();
        }

        /// <summary>
        /// 変換と LUT を読込時に戻す
        /// </summary>
        public void ResetImage()
        {
            if (m_Image == null)
            {
                return;
            }
            m_Image.Reset();
            UpdateTransform();
            UpdateLut();
        }

        private ImageControlInteractiveMode m_InteractiveMode;

        /// <summary>
        /// マウス操作モード
        /// </summary>
        public ImageControlInteractiveMode InteractiveMode
        {
            get
            {
                return m_InteractiveMode;
            }
            set
            {
                if (m_InteractiveMode == value)
                {
                    return;
                }
                m_InteractiveMode = value;
                m_Magnifier.Visible = false;
                if (InteractiveModeChanged != null)
                {
                    InteractiveModeChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler InteractiveModeChanged;

        private void m_Viewer_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_InteractiveMode == ImageControlInteractiveMode.Magnify && e.Button == MouseButtons.Left)
            {
                MoveMagnifier(e.Location);
                m_Magnifier.Visible = true;
            }
        }

        private void m_Viewer_MouseMove(object sender, MouseEventArgs e)
        {
            // The viewer holds the mouse capture while the button is down, so moves over the loupe
            // still arrive here in viewer coordinates.
            if (m_Magnifier.Visible)
            {
                MoveMagnifier(e.Location);
            }
        }

        private void m_Viewer_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_Magnifier.Visible = false;
            }
        }

        private void MoveMagnifier(Point location)
        {
            m_Magnifier.Location = new Point(location.X - m_Magnifier.Width / 2, location.Y - m_Magnifier.Height / 2);
        }
    }
}

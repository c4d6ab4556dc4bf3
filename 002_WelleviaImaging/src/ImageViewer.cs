/*
 * A WinForms control that shows one RasterImage through an ImageTransform and an ImageLut, drawing
 * with a shared ImagePainter. Any change to image, transform, LUT or size marks the painter for
 * rebuild and invalidates the control. OnPaint then renders, and afterwards clears the rebuild
 * flag so later repaints reuse the cached bitmap. GetTransformMatrix, ImageToClient and
 * ClientToImage map points between image and client coordinates and depend on Image being set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Leadtools;

namespace Wellevia.Imaging {
    public class ImageViewer : Control {
        RasterImage m_Image;
        ImageTransform m_Transform;
        ImageLut m_Lut;

        ImagePainter m_Painter = new ImagePainter();

        public ImageViewer() {
            // Double buffering keeps the partial redraw from flickering.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void Dispose(bool disposing) {
            // Detached in every case so the image does not keep calling into this control after
            // disposal.
            if (m_Image != null) m_Image.Changed -= m_Image_Changed;

            if (disposing) m_Painter.Dispose();
            base.Dispose(disposing);
        }

        public RasterImage Image {
            get { return m_Image; }

            set {
                if (m_Image == value) return;

                if (m_Image != null) m_Image.Changed -= m_Image_Changed;
                m_Image = value;
                // Subscribes to the new image so later edits to it rebuild the view.
                if (m_Image != null) m_Image.Changed += m_Image_Changed;

                InvalidateImage();
                OnTransformMatrixChanged(EventArgs.Empty);
            }
        }

        void m_Image_Changed(object sender, RasterImageChangedEventArgs e) {
            // Only a size change alters the mapping matrix; data, size and palette changes all
            // require re-rendering.
            if ((e.Flags & RasterImageChangedFlags.Size) != 0) OnTransformMatrixChanged(EventArgs.Empty);
            if ((e.Flags & RasterImageChangedFlags.Data) != 0 || (e.Flags & RasterImageChangedFlags.Size) != 0 || (e.Flags & RasterImageChangedFlags.Palette) != 0)
                InvalidateImage();
        }

        public ImageTransform Transform {
            get { return m_Transform; }

            set {
                if (m_Transform == value) return;

                m_Transform = value;
                InvalidateImage();
                OnTransformMatrixChanged(EventArgs.Empty);
            }
        }

        public ImageLut Lut {
            get { return m_Lut; }

            set {
                if (m_Lut == value) return;

                m_Lut = value;
                InvalidateImage();
            }
        }

        /// <summary>
        /// Setting Rebuild makes the next paint re-render the cached bitmap instead of redrawing
        /// the old one.
        /// </summary>
        public void InvalidateImage() {
            m_Painter.Rebuild = true;
            Invalidate();
        }

        /// <summary>
        /// The caller owns and must dispose the returned matrix.
        /// </summary>
        public Matrix GetTransformMatrix() {
            return m_Transform.GetMatrix(ClientRectangle, new Size(m_Image.Width, m_Image.Height));
        }

        public PointF ImageToClient(PointF p) {
            PointF[] a;
            using (var m = GetTransformMatrix()) {
                a = new[] {p};
                m.TransformPoints(a);
            }

            return a[0];
        }
        public PointF ClientToImage(PointF p) {
            PointF[] a;
            using (var m = GetTransformMatrix()) {
                // Inverting the image-to-client matrix yields the client-to-image mapping.
                m.Invert();
                a = new[] {p};
                m.TransformPoints(a);
            }

            return a[0];
        }

        protected override void OnPaint(PaintEventArgs e) {
            // A missing or disposed image skips rendering, leaving only the background painted.
            if (m_Image != null && (m_Image.IsDisposed == false))
                m_Painter.Paint(m_Image, m_Transform, m_Lut, e.Graphics, ClientRectangle, ImagePainter.IppiInterp.IPPI_INTER_CUBIC2P_B05C03);
            // Cleared on every paint, so later repaints reuse the bitmap until something calls
            // InvalidateImage again.
            m_Painter.Rebuild = false;
            base.OnPaint(e);
        }

        /// <summary>
        /// A new size changes both the visible bounds and the mapping, so the image is re-rendered
        /// and listeners are told.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            InvalidateImage();
            OnTransformMatrixChanged(EventArgs.Empty);
            base.OnSizeChanged(e);
        }

        public event EventHandler TransformMatrixChanged;

        protected virtual void OnTransformMatrixChanged(EventArgs e) {
            if (TransformMatrixChanged != null) TransformMatrixChanged(this, e);
        }
    }
}

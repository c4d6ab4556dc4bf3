/*
 * A magnifying lens placed as a child of an ImageViewer that shows, enlarged by ZoomFactor, the
 * part of the image beneath it. Each paint maps the lens corners to image coordinates through the
 * parent and clones the covered whole pixels. It then maps that region back to lens coordinates
 * and paints it with its own ImagePainter, keeping the parent's rotation, flip and LUT. A border
 * and crosshair are always drawn on top.
 */
using System.Drawing;
using System.Windows.Forms;
using System;

namespace Wellevia.Imaging {
    public class MagnifierControl : Control {
        float m_ZoomFactor = 1;
        ImagePainter m_Painter = new ImagePainter();

        public MagnifierControl() {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Black;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) m_Painter.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The cast throws if the parent is not an ImageViewer, so the lens must be a child of one.
        /// </summary>
        public new ImageViewer Parent {
            get { return (ImageViewer) base.Parent; }
            set { base.Parent = value; }
        }

        public float ZoomFactor {
            get { return m_ZoomFactor; }

            set {
                // Values below 1 are rejected, so the lens never shrinks the picture.
                if (value < 1) throw new ArgumentException("Less 1", "value");
                m_ZoomFactor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            if (Parent != null && Parent.Image != null && (Parent.Image.IsDisposed == false)) {
                DrawImage(e.Graphics);
            }

            DrawCross(e.Graphics);
            base.OnPaint(e);
        }

        void DrawImage(Graphics graphics) {
            // Maps the lens corners to image coordinates; rotation and flip can swap them, so Min
            // and Abs rebuild a proper rectangle.
            PointF p1 = ClientToImage(new Point(0, 0));
            PointF p2 = ClientToImage(new Point(Width, Height));

            RectangleF r = new RectangleF(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p1.X - p2.X),
                Math.Abs(p1.Y - p2.Y));
            r.Intersect(new Rectangle(0, 0, Parent.Image.Width, Parent.Image.Height));

            // Whole pixels covering the visible part, which is then drawn where they lie.
            Rectangle client = Rectangle.FromLTRB((int) Math.Floor(r.Left), (int) Math.Floor(r.Top),
                (int) Math.Ceiling(r.Right), (int) Math.Ceiling(r.Bottom));
            // Nothing is drawn when the lens lies entirely outside the image.
            if (client.Width == 0 || client.Height == 0) return;

            // The clone holds only the covered pixels, so the painter resizes that small region
            // rather than the whole image.
            using (var image = Parent.Image.Clone(client)) {
                p1 = ImageToClient(client.Location);
                p2 = ImageToClient(client.Location + client.Size);

                r = new RectangleF(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p1.X - p2.X),
                    Math.Abs(p1.Y - p2.Y));
                // Rounds outward to whole pixels; this rectangle becomes the client area the
                // painter fits the clone into.
                client = Rectangle.Ceiling(r);

                // Rotation and flip are kept but zoom and pan are cleared, so the clone fills the
                // rectangle computed above.
                var transform = Parent.Transform;
                transform.ScaleFactor = 1;
                transform.Offset = PointF.Empty;
                m_Painter.Paint(image, transform, Parent.Lut, graphics, client,
                    ImagePainter.IppiInterp.IPPI_INTER_CUBIC2P_B05C03);
            }
        }

        /// <summary>
        /// Maps a lens point to an image point in three steps: undo the zoom about the lens centre,
        /// move into parent coordinates via Location, then use the parent's mapping. Example: for a
        /// 200-pixel-wide lens at zoom 2, x 0 becomes 100 + (0 - 100)/2 = 50 before the Location
        /// shift.
        /// </summary>
        PointF ClientToImage(PointF p) {
            p.X = Width/2f + (p.X - Width/2f)/m_ZoomFactor;
            p.Y = Height/2f + (p.Y - Height/2f)/m_ZoomFactor;

            p.X += Location.X;
            p.Y += Location.Y;

            p = Parent.ClientToImage(p);

            return p;
        }

        /// <summary>
        /// Exact inverse of ClientToImage: the parent's mapping first, then the shift back from
        /// Location, then the zoom about the lens centre.
        /// </summary>
        PointF ImageToClient(PointF p) {
            p = Parent.ImageToClient(p);

            p.X -= Location.X;
            p.Y -= Location.Y;

            p.X = Width/2f + (p.X - Width/2f)*m_ZoomFactor;
            p.Y = Height/2f + (p.Y - Height/2f)*m_ZoomFactor;

            return p;
        }

        /// <summary>
        /// Draws a one-pixel border and a crosshair through the lens centre.
        /// </summary>
        void DrawCross(Graphics graphics) {
            graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
            graphics.DrawLine(Pens.Black, 0, Height/2, Width, Height/2);
            graphics.DrawLine(Pens.Black, Width/2, 0, Width/2, Height);
        }

        /// <summary>
        /// Repaints the lens and the parent at once rather than waiting, so the area the lens just
        /// left is redrawn immediately while it is dragged.
        /// </summary>
        protected override void OnMove(EventArgs e) {
            Invalidate();
            Update();

            if (Parent != null) Parent.Update();
            base.OnMove(e);
        }
    }
}

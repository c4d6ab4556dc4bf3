/*
 * Describes how an image is placed in a viewport: a quarter-turn rotation, a vertical flip flag, a
 * zoom factor and a pan offset. GetScaleOffsetBounds fits the image to the viewport, zooms it
 * about the centre and pans it, giving the rectangle that ImagePainter renders into.
 * GetFlipRotateMatrix gives the flip and rotation that ImagePainter applies at draw time.
 * GetMatrix combines both into one image-to-client matrix for coordinate mapping. Equality
 * compares all four settings.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace Wellevia.Imaging {
    public struct ImageTransform {
        int m_Rotation;
        /// <summary>
        /// A zero here means 1, so a default-constructed value, including Identity, reads as scale
        /// 1.
        /// </summary>
        float m_ScaleFactor;

        public int Rotation {
            get { return m_Rotation; }

            // Wraps any integer into 0 to 3 quarter turns: -1 becomes 3 and 5 becomes 1.
            set { m_Rotation = ((value % 4) + 4) % 4; }
        }

        public bool IsVerticalFlipping { get; set; }

        public float ScaleFactor {
            get {
                if (m_ScaleFactor == 0) m_ScaleFactor = 1;
                return m_ScaleFactor;
            }

            set {
                // Only strictly positive factors are accepted; 0 and negatives throw.
                if (value <= 0) throw new ArgumentException("Less or equal 0", "value");
                m_ScaleFactor = value;
            }
        }

        public PointF Offset { get; set; }

        public static ImageTransform Identity {
            get { return new ImageTransform(); }
        }

        public bool IsIdentity {
            get { return IsFlipRotateIdentity && ScaleFactor == 1 && Offset == PointF.Empty; }
        }

        public bool IsFlipRotateIdentity {
            get { return Rotation == 0 && IsVerticalFlipping == false; }
        }

        /// <summary>
        /// The flip is applied before the rotation, so a screen-vertical flip under an odd rotation
        /// equals toggling the flip plus an extra half turn.
        /// </summary>
        public void FlipVertical() {
            IsVerticalFlipping = !IsVerticalFlipping;
            if (Rotation % 2 != 0) Rotation += 2;
        }

        /// <summary>
        /// A horizontal flip equals a vertical flip plus a half turn; under an odd rotation the
        /// extra half turn is not needed.
        /// </summary>
        public void FlipHorizontal() {
            IsVerticalFlipping = !IsVerticalFlipping;
            if (Rotation % 2 == 0) Rotation += 2;
        }

        public Matrix GetFlipRotateMatrix(RectangleF viewport) {
            var matrix = new Matrix();

            if (IsVerticalFlipping) {
                matrix.Scale(1, -1, MatrixOrder.Append);
                // Mirrors about the viewport's horizontal midline: for a viewport spanning 0 to
                // 600, y 0 maps to 599.
                matrix.Translate(0, viewport.Top + viewport.Bottom - 1, MatrixOrder.Append);
            }

            if (Rotation != 0) {
                // Rotates about the viewport's centre pixel, so the rotated image stays centred.
                matrix.RotateAt(Rotation * 90,
                    new PointF((viewport.Left + viewport.Right - 1) / 2, (viewport.Top + viewport.Bottom - 1) / 2),
                    MatrixOrder.Append);
            }

            return matrix;
        }

        public RectangleF GetScaleOffsetBounds(RectangleF viewport, Size imageSize) {
            // k is the largest ratio at which the whole image fits: an 800x600 viewport and a
            // 400x200 image give k = min(2, 3) = 2.
            var k = Math.Min(viewport.Width / imageSize.Width, viewport.Height / imageSize.Height);
            var bounds = new RectangleF(viewport.X, viewport.Y, imageSize.Width * k, imageSize.Height * k);

            if (ScaleFactor != 1) {
                bounds.Width *= ScaleFactor;
                bounds.Height *= ScaleFactor;
            }

            // Centres the zoomed rectangle, so zooming grows the image about the viewport's
            // centre.
            bounds.Offset((viewport.Width - bounds.Width) / 2, (viewport.Height - bounds.Height) / 2);

            if (Offset != PointF.Empty) {
                // The offset is multiplied by the fit ratio k but not by ScaleFactor, so one unit
                // moves the image k client pixels.
                bounds.Offset(Offset.X * k, Offset.Y * k);
            }

            return bounds;
        }

        /// <summary>
        /// Maps image coordinates to client coordinates by applying the same steps as ImagePainter
        /// in order: fit and zoom, shift for odd rotations, flip, then rotate. The caller owns and
        /// must dispose the returned Matrix.
        /// </summary>
        public Matrix GetMatrix(RectangleF viewport, Size imageSize) {
            var matrix = new Matrix();

            RectangleF r = viewport;
            if (Rotation % 2 == 1) {
                r.Width = viewport.Height;
                r.Height = viewport.Width;
            }

            RectangleF rectangle = GetScaleOffsetBounds(r, imageSize);
            matrix.Scale(rectangle.Width / imageSize.Width, rectangle.Height / imageSize.Height, MatrixOrder.Append);
            matrix.Translate(rectangle.X, rectangle.Y, MatrixOrder.Append);

            // The same centring shift ImagePainter applies to its bounds for odd rotations, here
            // half of width minus height.
            if (Rotation % 2 == 1) {
                float k = (viewport.Width - viewport.Height) / 2;
                matrix.Translate(k, -k, MatrixOrder.Append);
            }

            if (IsVerticalFlipping) {
                matrix.Scale(1, -1, MatrixOrder.Append);
                matrix.Translate(0, viewport.Top + viewport.Bottom - 1, MatrixOrder.Append);
            }

            if (Rotation != 0) {
                matrix.RotateAt(Rotation * 90,
                    new PointF((viewport.Left + viewport.Right - 1) / 2, (viewport.Top + viewport.Bottom - 1) / 2),
                    MatrixOrder.Append);
            }

            return matrix;
        }

        /// <summary>
        /// Compares ScaleFactor through its getter, so a default value equals one whose scale was
        /// set to 1.
        /// </summary>
        public override bool Equals(Object obj) {
            if (obj is ImageTransform) {
                ImageTransform transform = (ImageTransform) obj;
                return (Rotation == transform.Rotation)
                       && (IsVerticalFlipping == transform.IsVerticalFlipping)
                       && (ScaleFactor == transform.ScaleFactor)
                       && (Offset == transform.Offset);
            }

            return false;
        }

        public override int GetHashCode() {
            return Rotation.GetHashCode()
                   ^ IsVerticalFlipping.GetHashCode()
                   ^ ScaleFactor.GetHashCode()
                   ^ Offset.GetHashCode();
        }

        /// <summary>
        /// Object.Equals reaches the overridden Equals, so both operators compare by value.
        /// </summary>
        public static bool operator ==(ImageTransform op1, ImageTransform op2) {
            return Object.Equals(op1, op2);
        }

        public static bool operator !=(ImageTransform op1, ImageTransform op2) {
            return !Object.Equals(op1, op2);
        }
    }
}

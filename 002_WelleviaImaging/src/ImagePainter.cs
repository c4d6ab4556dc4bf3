/*
 * Draws a RasterImage into a Graphics surface scaled, offset, flipped and rotated by an
 * ImageTransform, using native resize, lookup and convert routines. The public Paint computes the
 * visible whole-pixel bounds and, only when Rebuild is set, re-renders the image into a cached
 * 24-bit bitmap through the private Paint. The private Paint resizes the source, windows 16-bit
 * data through the ImageLut, narrows it to 8 bits and copies gray into three channels. The three
 * cached buffers are reused between calls and replaced only when their size no longer fits. Any
 * nonzero native status becomes an InvalidOperationException.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Leadtools;

namespace Wellevia.Imaging {
    public unsafe class ImagePainter : IDisposable {
        const string m_DllName = "Ippi.dll";

        /// <summary>
        /// Cached 24-bit output, sized to the visible bounds; when Rebuild is false it is redrawn
        /// as it stands.
        /// </summary>
        Bitmap m_Bitmap;
        /// <summary>
        /// Single-channel work area at output size with 2 bytes per pixel, so it can hold both the
        /// 16-bit resize result and the 8-bit result narrowed from it.
        /// </summary>
        UnmanagedImageBuffer m_RescaleBuffer;
        /// <summary>
        /// Scratch memory for the native resize; it is replaced only when a call needs more, so it
        /// never shrinks.
        /// </summary>
        UnmanagedBuffer m_TempBuffer;

        /// <summary>
        /// Passed by value to native calls, so the two int fields must stay in this order; C#
        /// structs use sequential layout by default.
        /// </summary>
        struct IppiSize {
            public IppiSize(int width, int height) {
                Width = width;
                Height = height;
            }

            public int Width;
            public int Height;
        }

        struct IppiRect {
            public IppiRect(int x, int y, int width, int height) {
                X = x;
                Y = y;
                Width = width;
                Height = height;
            }

            public int X;
            public int Y;
            public int Width;
            public int Height;
        }

        /// <summary>
        /// Interpolation modes; the two high edge flags can be ORed onto a mode.
        /// </summary>
        [Flags]
        public enum IppiInterp {
            IPPI_INTER_NN = 1,
            IPPI_INTER_LINEAR = 2,
            IPPI_INTER_CUBIC = 4,
            IPPI_INTER_CUBIC2P_BSPLINE = 5,
            IPPI_INTER_CUBIC2P_CATMULLROM = 6,
            IPPI_INTER_CUBIC2P_B05C03 = 7,
            IPPI_INTER_SUPER = 8,
            IPPI_INTER_LANCZOS = 16,

            IPPI_SUBPIXEL_EDGE = 1 << 30,
            IPPI_SMOOTH_EDGE = (int) (1 << 31)
        }

        // ReSharper disable InconsistentNaming
        // ReSharper disable IdentifierTypo

        [DllImport(m_DllName)]
        static extern sbyte* ippGetStatusString(int statusCode);

        /// <summary>
        /// Reads the native library's worker thread count into number and returns a status code.
        /// </summary>
        [DllImport(m_DllName)]
        static extern int ippGetNumThreads(out int number);

        [DllImport(m_DllName)]
        static extern int ippSetNumThreads(int number);

        [DllImport(m_DllName)]
        static extern int ippiConvert_16u8u_C1R(ushort* src, int srcStep, byte* dst, int dstStep, IppiSize roiSize);

        [DllImport(m_DllName)]
        static extern int ippiDup_8u_C1C3R(byte* src, int srcStep, byte* dst, int dstStep, IppiSize roiSize);

        [DllImport(m_DllName)]
        static extern int ippiLUT_Linear_16u_C1IR(ushort* srcDst, int srcDstStep, IppiSize roiSize, int[] values,
            int[] levels, int count);

        [DllImport(m_DllName)]
        static extern int ippiLUT_Linear_16s_C1IR(short* srcDst, int srcDstStep, IppiSize roiSize, int[] values,
            int[] levels, int count);

        [DllImport(m_DllName)]
        static extern int ippiResizeSqrPixel_8u_C1R(byte* src, IppiSize srcSize, int srcStep, IppiRect srcRoi, byte* dst,
            int dstStep, IppiRect dstRoi, double xFactor, double yFactor, double xShift, double yShift,
            IppiInterp interpolation, byte* buffer);

        [DllImport(m_DllName)]
        static extern int ippiResizeSqrPixel_8u_C3R(byte* src, IppiSize srcSize, int srcStep, IppiRect srcRoi, byte* dst,
            int dstStep, IppiRect dstRoi, double xFactor, double yFactor, double xShift, double yShift,
            IppiInterp interpolation, byte* buffer);

        [DllImport(m_DllName)]
        static extern int ippiResizeSqrPixel_16u_C1R(ushort* src, IppiSize srcSize, int srcStep, IppiRect srcRoi,
            ushort* dst, int dstStep, IppiRect dstRoi, double xFactor, double yFactor, double xShift, double yShift,
            IppiInterp interpolation, byte* buffer);

        [DllImport(m_DllName)]
        static extern int ippiResizeSqrPixel_16s_C1R(short* src, IppiSize srcSize, int srcStep, IppiRect srcRoi,
            short* dst, int dstStep, IppiRect dstRoi, double xFactor, double yFactor, double xShift, double yShift,
            IppiInterp interpolation, byte* buffer);

        [DllImport(m_DllName)]
        static extern int ippiResizeGetBufSize(IppiRect srcRoi, IppiRect dstRoi, int channels, IppiInterp interpolation,
            out int bufferSize);

        // ReSharper restore IdentifierTypo
        // ReSharper restore InconsistentNaming

        public void Dispose() {
            if (m_Bitmap != null) {
                m_Bitmap.Dispose();
                m_Bitmap = null;
            }

            if (m_RescaleBuffer != null) {
                m_RescaleBuffer.Dispose();
                m_RescaleBuffer = null;
            }

            if (m_TempBuffer != null) {
                m_TempBuffer.Dispose();
                m_TempBuffer = null;
            }
        }

        /// <summary>
        /// Starts with Rebuild set, so the first paint renders the bitmap before drawing it.
        /// </summary>
        public ImagePainter() {
            Rebuild = true;
        }

        /// <summary>
        /// Gets or sets the native library's thread count, throwing on any nonzero status.
        /// </summary>
        public static int Threads {
            get {
                int number;
                int statusCode = ippGetNumThreads(out number);
                CheckStatusCode(statusCode);
                return number;
            }
            set {
                int statusCode = ippSetNumThreads(value);
                CheckStatusCode(statusCode);
            }
        }

        /// <summary>
        /// When false, Paint redraws m_Bitmap without re-rendering it; ImageViewer sets it when
        /// image, transform, LUT or size change.
        /// </summary>
        public bool Rebuild { get; set; }

        public void Paint(RasterImage image, ImageTransform transform, ImageLut lut, Graphics graphics, Rectangle clientRect,
            IppiInterp interpolation) {
            // Paints on one instance are serialized because they share the three cached buffers.
            lock (this) {
                Rectangle c = clientRect;
                // For a quarter or three-quarter turn the layout is computed in the rotated frame,
                // so width and height of the client are swapped.
                if (transform.Rotation % 2 == 1) {
                    c.Width = clientRect.Height;
                    c.Height = clientRect.Width;
                }

                RectangleF boundsF = transform.GetScaleOffsetBounds(c,
                    new Size(image.Width, image.Height));
                // Left and top round up and right and bottom round down, so only whole client
                // pixels inside the scaled image are kept. Example: a client of 800x600, an image
                // of 400x300 and ScaleFactor 2 give boundsF (-400,-300,1600,1200) and boundsI
                // (0,0,800,600).
                Rectangle boundsI = Rectangle.Intersect(c,
                    Rectangle.FromLTRB((int) Math.Ceiling(boundsF.Left), (int) Math.Ceiling(boundsF.Top),
                        (int) Math.Floor(boundsF.Right), (int) Math.Floor(boundsF.Bottom)));
                // A zero-size visible area returns without drawing anything and leaves Rebuild
                // unchanged.
                if (boundsI.Width == 0 || boundsI.Height == 0) return;

                if (Rebuild) {
                    if (m_Bitmap == null) m_Bitmap = new Bitmap(boundsI.Width, boundsI.Height);
                    else if (m_Bitmap.Size != boundsI.Size) {
                        m_Bitmap.Dispose();
                        m_Bitmap = new Bitmap(boundsI.Width, boundsI.Height);
                    }

                    // Rebuilt together with the bitmap whenever boundsI changes size, so both
                    // always have the same pixel dimensions.
                    if (m_RescaleBuffer == null)
                        m_RescaleBuffer = new UnmanagedImageBuffer(boundsI.Width, boundsI.Height, 2);
                    else if (m_RescaleBuffer.Size != boundsI.Size) {
                        m_RescaleBuffer.Dispose();
                        m_RescaleBuffer = new UnmanagedImageBuffer(boundsI.Width, boundsI.Height, 2);
                    }

                    // Makes boundsF relative to the bitmap's top-left corner, so its location
                    // becomes the shift passed to the native resize; in the example it stays
                    // (-400,-300).
                    boundsF.Offset(-boundsI.X, -boundsI.Y);

                    // Width and height scale equally, so one factor taken from the longer image
                    // side serves both axes; in the example it is 1600/400 = 4.
                    float scaleFactor = image.Width > image.Height
                        ? boundsF.Width/image.Width
                        : boundsF.Height/image.Height;
                    Paint(image, scaleFactor, boundsF.Location, lut, interpolation);
                }

                GraphicsState state = null;
                // The flip and rotation are applied by the Graphics transform at draw time, so the
                // cached bitmap never holds them.
                if (transform.IsFlipRotateIdentity == false) {
                    state = graphics.Save();
                    using (var matrix = transform.GetFlipRotateMatrix(clientRect))
                        graphics.Transform = matrix;

                    // Moves the swapped rectangle so its centre matches the client centre before
                    // rotation about that centre. Example: for an 800x600 client the offset is
                    // (800-600)/2 = 100, which moves a 600x800 rectangle's centre from (300,400)
                    // to (400,300).
                    if (transform.Rotation % 2 == 1) {
                        int offset = (clientRect.Width - clientRect.Height)/2;
                        boundsI.Offset(offset, -offset);
                    }
                }

                graphics.DrawImage(m_Bitmap, boundsI.Location);

                // Restores the transform saved above so later drawing on this Graphics is not
                // rotated or flipped.
                if (state != null) graphics.Restore(state);
            }
        }

        /// <summary>
        /// Renders the image into m_Bitmap at scaleFactor, with offset as the position of the image
        /// origin relative to the bitmap. It requires m_Bitmap and m_RescaleBuffer to already have
        /// the output size.
        /// </summary>
        void Paint(RasterImage image, float scaleFactor, PointF offset, ImageLut lut,
            IppiInterp interpolation) {
            // At or below 1:1 the requested interpolation is replaced by linear.
            if (scaleFactor <= 1) interpolation = IppiInterp.IPPI_INTER_LINEAR;

            BitmapData bitmapData = m_Bitmap.LockBits(new Rectangle(0, 0, m_Bitmap.Width, m_Bitmap.Height),
                ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            // The bits are unlocked however the native calls end, or later paints could not lock them.
            try {
                var srcSize = new IppiSize(image.Width, image.Height);
                var dstSize = new IppiSize(bitmapData.Width, bitmapData.Height);
                var dstRect = new IppiRect(0, 0, bitmapData.Width, bitmapData.Height);

                // Source region that maps onto the bitmap, found by dividing by the scale.
                // Example: offset (-400,-300), scale 4 and an 800x600 bitmap give
                // (100,75,200,150).
                var srcRect = new IppiRect((int) Math.Round(-offset.X/scaleFactor),
                    (int) Math.Round(-offset.Y/scaleFactor), (int) Math.Round(bitmapData.Width/scaleFactor),
                    (int) Math.Round(bitmapData.Height/scaleFactor));

                // Rounds the bit depth up to whole bytes: 8 gives 1, 12 or 16 give 2, and 24 gives
                // 3.
                int sizeOfPixel = (image.BitsPerPixel + 7)/8;

                int size;
                // Only three-byte pixels are sized as three channels; 1- and 2-byte data is
                // resized as a single channel.
                int statusCode = ippiResizeGetBufSize(srcRect, dstRect, (sizeOfPixel == 3) ? 3 : 1, interpolation, out size);
                CheckStatusCode(statusCode);

                if (m_TempBuffer == null) m_TempBuffer = new UnmanagedBuffer(size);
                else if (m_TempBuffer.Length < size) {
                    m_TempBuffer.Dispose();
                    m_TempBuffer = new UnmanagedBuffer(size);
                }

                switch (sizeOfPixel) {
                    case 1:
                        // Gray 8-bit data is resized into the work buffer and then written into
                        // all three channels of each bitmap pixel.
                        statusCode = ippiResizeSqrPixel_8u_C1R((byte*) image.Data.ToPointer(), srcSize, image.BytesPerLine,
                            srcRect, (byte*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride, dstRect, scaleFactor,
                            scaleFactor, offset.X, offset.Y, interpolation, (byte*) m_TempBuffer.Pointer);
                        CheckStatusCode(statusCode);
                        statusCode = ippiDup_8u_C1C3R((byte*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride,
                            (byte*) bitmapData.Scan0, bitmapData.Stride, dstSize);
                        CheckStatusCode(statusCode);
                        break;
                    case 3:
                        // 24-bit colour data already matches the bitmap format, so it is resized
                        // straight into the locked bits.
                        statusCode = ippiResizeSqrPixel_8u_C3R((byte*) image.Data.ToPointer(), srcSize, image.BytesPerLine,
                            srcRect, (byte*) bitmapData.Scan0, bitmapData.Stride, dstRect, scaleFactor, scaleFactor,
                            offset.X, offset.Y, interpolation, (byte*) m_TempBuffer.Pointer);
                        CheckStatusCode(statusCode);
                        break;
                    case 2:
                        // 16-bit data takes four steps in the work buffer: resize, window through
                        // the LUT into 0 to 255, narrow to 8 bits in place, and copy into three
                        // channels.
                        if (image.Signed) {
                            statusCode = ippiResizeSqrPixel_16s_C1R((short*) image.Data.ToPointer(), srcSize,
                                image.BytesPerLine, srcRect, (short*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride,
                                dstRect, scaleFactor, scaleFactor, offset.X, offset.Y, interpolation,
                                (byte*) m_TempBuffer.Pointer);
                            CheckStatusCode(statusCode);

                            // After this in-place lookup every value lies between 0 and 255, so
                            // the unsigned narrowing that follows reads the same numbers from the
                            // signed data.
                            statusCode = ippiLUT_Linear_16s_C1IR((short*) m_RescaleBuffer.Pointer,
                                m_RescaleBuffer.Stride, dstSize, GetLutValues(lut), GetLutLevels(lut, true), 4);
                            CheckStatusCode(statusCode);

                            // Converts in place with the same stride: each 8-bit result is written
                            // at a byte offset no higher than the 16-bit value it comes from, so
                            // no value is overwritten before it is read.
                            statusCode = ippiConvert_16u8u_C1R((ushort*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride,
                                (byte*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride, dstSize);
                            CheckStatusCode(statusCode);

                            statusCode = ippiDup_8u_C1C3R((byte*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride,
                                (byte*) bitmapData.Scan0, bitmapData.Stride, dstSize);
                            CheckStatusCode(statusCode);
                        }
                        else {
                            statusCode = ippiResizeSqrPixel_16u_C1R((ushort*) image.Data.ToPointer(), srcSize,
                                image.BytesPerLine, srcRect, (ushort*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride,
                                dstRect, scaleFactor, scaleFactor, offset.X, offset.Y, interpolation,
                                (byte*) m_TempBuffer.Pointer);
                            CheckStatusCode(statusCode);

                            statusCode = ippiLUT_Linear_16u_C1IR((ushort*) m_RescaleBuffer.Pointer,
                                m_RescaleBuffer.Stride, dstSize, GetLutValues(lut), GetLutLevels(lut, false), 4);
                            CheckStatusCode(statusCode);

                            statusCode = ippiConvert_16u8u_C1R((ushort*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride,
                                (byte*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride, dstSize);
                            CheckStatusCode(statusCode);

                            statusCode = ippiDup_8u_C1C3R((byte*) m_RescaleBuffer.Pointer, m_RescaleBuffer.Stride,
                                (byte*) bitmapData.Scan0, bitmapData.Stride, dstSize);
                            CheckStatusCode(statusCode);
                        }
                        break;
                }
            }
            finally {
                m_Bitmap.UnlockBits(bitmapData);
            }
        }

        /// <summary>
        /// Output values for the four LUT levels: black below Low and white above High, or the
        /// reverse when Inversion is set.
        /// </summary>
        static int[] GetLutValues(ImageLut lut) {
            return lut.Inversion ? new[] {255, 255, 0, 0} : new[] {0, 0, 255, 255};
        }

        /// <summary>
        /// Levels bounding the linear ramp: values up to Low map to the first output value and
        /// values from High on to the last. Example: with Low 1000 and High 3000, a pixel of 2000
        /// lands about halfway, near 128.
        /// </summary>
        static int[] GetLutLevels(ImageLut lut, bool signed) {
            return signed
                ? new[] {-32768, lut.Low, lut.High, 32768}
                : new[] {0, lut.Low, lut.High, 65536};
        }

        /// <summary>
        /// Zero means success; any other status is turned into an exception carrying the native
        /// library's text for that code.
        /// </summary>
        static void CheckStatusCode(int statusCode) {
            if (statusCode != 0) {
                string text = new string(ippGetStatusString(statusCode));
                throw new InvalidOperationException(text);
            }
        }
    }
}

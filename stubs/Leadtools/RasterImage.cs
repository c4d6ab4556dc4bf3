// Stand-in for the commercial imaging SDK's RasterImage, written from the members that
// Wellevia.Imaging and NdtView call.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Leadtools {
    public enum RasterByteOrder {
        Rgb = 0,
        Bgr = 1
    }

    [Flags]
    public enum RasterImageChangedFlags {
        Data = 1,
        Size = 2,
        Palette = 4
    }

    public class RasterImageChangedEventArgs : EventArgs {
        public RasterImageChangedFlags Flags { get; private set; }
    }

    /// <summary>
    /// Pixels in unmanaged memory, top row first; rows are padded to a multiple of 4 bytes. 8 and
    /// 16 bits per pixel hold one grey sample, 24 bits three 8-bit samples.
    /// </summary>
    public unsafe class RasterImage : IDisposable {
        public RasterImage(int width, int height, int bitsPerPixel, bool signed) {
            Width = width;
            Height = height;
            BitsPerPixel = bitsPerPixel;
            Signed = signed;
            BytesPerLine = (width * bitsPerPixel + 31) / 32 * 4;
            Data = Marshal.AllocHGlobal(BytesPerLine * height);
            for (int i = 0; i < BytesPerLine * height; i++) {
                ((byte*)Data)[i] = 0;
            }
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int BitsPerPixel { get; private set; }
        public int BytesPerLine { get; private set; }
        public IntPtr Data { get; private set; }
        public bool Signed { get; private set; }
        public bool IsDisposed { get; private set; }

        // Nothing in this stand-in alters an image once made, so the event is never raised.
#pragma warning disable 67
        public event EventHandler<RasterImageChangedEventArgs> Changed;
#pragma warning restore 67

        public int MinValue {
            get { return GetRange(false); }
        }

        public int MaxValue {
            get { return GetRange(true); }
        }

        /// <summary>
        /// Lowest or highest sample; 24-bit pixels count as three 8-bit samples.
        /// </summary>
        private int GetRange(bool max) {
            int result = max ? int.MinValue : int.MaxValue;
            int bytes = BitsPerPixel == 16 ? 2 : 1;
            int samples = Width * ((BitsPerPixel + 7) / 8) / bytes;
            for (int y = 0; y < Height; y++) {
                byte* row = (byte*)Data + y * BytesPerLine;
                for (int x = 0; x < samples; x++) {
                    int v = bytes == 2
                        ? (Signed ? ((short*)row)[x] : (int)((ushort*)row)[x])
                        : (Signed ? ((sbyte*)row)[x] : (int)row[x]);
                    result = max ? Math.Max(result, v) : Math.Min(result, v);
                }
            }
            return result;
        }

        public RasterImage Clone(Rectangle rect) {
            var image = new RasterImage(rect.Width, rect.Height, BitsPerPixel, Signed);
            int pixelBytes = (BitsPerPixel + 7) / 8;
            for (int y = 0; y < rect.Height; y++) {
                Buffer.MemoryCopy((byte*)Data + (rect.Y + y) * BytesPerLine + rect.X * pixelBytes,
                    (byte*)image.Data + y * image.BytesPerLine, image.BytesPerLine, rect.Width * pixelBytes);
            }
            return image;
        }

        public void Dispose() {
            if (IsDisposed) return;
            Marshal.FreeHGlobal(Data);
            Data = IntPtr.Zero;
            IsDisposed = true;
        }
    }
}

/*
 * A native buffer for an image whose rows are padded to a multiple of 4 bytes. Example: width 3 at
 * 2 bytes per pixel gives (6 + 3)/4*4 = 8 bytes per row.
 */
using System.Drawing;

namespace Wellevia.Imaging {
    class UnmanagedImageBuffer : UnmanagedBuffer {
        public UnmanagedImageBuffer(int width, int height, int sizeOfPixel) {
            Size = new Size(width, height);
            SizeOfPixel = sizeOfPixel;
            Stride = (width*sizeOfPixel + 3)/4*4;
            Initialize(Stride*height);
        }

        public Size Size { get; private set; }
        public int SizeOfPixel { get; private set; }
        public int Stride { get; private set; }
    }
}

/*
 * Tests ImagePainter, which draws a RasterImage into a GDI+ Graphics through an ImageLut window
 * and an ImageTransform. MakeImage fills a new RasterImage from a flat sample list, and Paint
 * draws a one-row image into a bitmap and returns each pixel as an RGB int, so theories compare
 * numbers. Two facts check that a failing native call surfaces as InvalidOperationException and
 * leaves painting usable.
 */
using System;
using System.Drawing;
using Leadtools;
using Wellevia.Imaging;
using Xunit;

namespace Wellevia.Imaging.Tests {
    public unsafe class ImagePainterTests {
        // Samples row by row; 24 bits take three bytes per pixel in memory order.
        internal static RasterImage MakeImage(int bitsPerPixel, bool signed, int width, params int[] samples) {
            // Height is samples.Length/perRow, where perRow counts bytes for 24 bits and pixels
            // otherwise.
            int perRow = bitsPerPixel == 24 ? 3*width : width;
            var image = new RasterImage(width, samples.Length/perRow, bitsPerPixel, signed);
            for (int i = 0; i < samples.Length; i++) {
                // Sample i lands in row i/perRow at index i%perRow; 16-bit samples are written as
                // short whether or not the image is signed.
                byte* row = (byte*) image.Data + i/perRow*image.BytesPerLine;
                if (bitsPerPixel == 16) ((short*) row)[i%perRow] = (short) samples[i];
                else row[i%perRow] = (byte) samples[i];
            }
            return image;
        }

        static int[] Paint(RasterImage image, ImageLut lut) {
            // Paint disposes the image it is given, so callers pass a fresh one.
            using (image)
            using (var bitmap = new Bitmap(image.Width, 1))
            using (var painter = new ImagePainter()) {
                using (var graphics = Graphics.FromImage(bitmap))
                    painter.Paint(image, ImageTransform.Identity, lut, graphics, new Rectangle(0, 0, image.Width, 1),
                        ImagePainter.IppiInterp.IPPI_INTER_CUBIC2P_B05C03);
                var result = new int[image.Width];
                // Masking drops alpha, leaving 0xRRGGBB.
                for (int x = 0; x < result.Length; x++) result[x] = bitmap.GetPixel(x, 0).ToArgb() & 0xFFFFFF;
                return result;
            }
        }

        // The window maps Low..High onto black..white; 8-bit grey is painted as it is.
        [Theory]
        [InlineData(16, false, false, 1000, 3000, new[] {500, 2000, 3500}, new[] {0, 127, 255})]
        [InlineData(16, false, true, 1000, 3000, new[] {500, 2000, 3500}, new[] {255, 128, 0})]
        [InlineData(16, true, false, -1000, 1000, new[] {-2000, 0, 2000}, new[] {0, 127, 255})]
        [InlineData(16, true, true, -1000, 1000, new[] {-2000, 0, 2000}, new[] {255, 128, 0})]
        [InlineData(8, false, false, 100, 200, new[] {0, 150, 255}, new[] {0, 150, 255})]
        public void PaintsGreyThroughTheWindow(int bitsPerPixel, bool signed, bool inversion, int low, int high,
            int[] samples, int[] expected) {
            // Grey g is expected in all three channels via g*0x010101. In the 1000..3000 window,
            // 2000 lies halfway and is expected as 127, or 128 inverted, while 500 and 3500 clamp
            // to the ends.
            var lut = new ImageLut {Low = low, High = high, Inversion = inversion};
            Assert.Equal(Array.ConvertAll(expected, g => g*0x010101),
                Paint(MakeImage(bitsPerPixel, signed, samples.Length, samples), lut));
        }

        [Fact]
        public void PaintsRgbFromBgrBytes() {
            // 0x10, 0x20, 0x30 are blue, green, red in memory, so the first pixel reads 0x302010
            // and bytes 0, 0, 0xFF read 0xFF0000.
            Assert.Equal(new[] {0x302010, 0xFF0000},
                Paint(MakeImage(24, false, 2, 0x10, 0x20, 0x30, 0, 0, 0xFF), new ImageLut()));
        }

        [Fact]
        public void NativeErrorBecomesException() {
            // Threads is static, so this leaves it at 2 for later tests.
            Assert.Throws<InvalidOperationException>(() => ImagePainter.Threads = 0);
            ImagePainter.Threads = 2;
            Assert.Equal(2, ImagePainter.Threads);
        }

        [Fact]
        public void PaintsAgainAfterANativeError() {
            using (var image = MakeImage(8, false, 1, 200))
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var painter = new ImagePainter()) {
                // Zoomed four times, the one-pixel client holds less than half an image pixel.
                Assert.Throws<InvalidOperationException>(() => painter.Paint(image, new ImageTransform {ScaleFactor = 4},
                    new ImageLut(), graphics, new Rectangle(0, 0, 1, 1), ImagePainter.IppiInterp.IPPI_INTER_NN));
                // The same painter must still draw after the failed zoomed call; grey 200 reads
                // back as red 200.
                painter.Paint(image, ImageTransform.Identity, new ImageLut(), graphics, new Rectangle(0, 0, 1, 1),
                    ImagePainter.IppiInterp.IPPI_INTER_NN);
                Assert.Equal(200, bitmap.GetPixel(0, 0).R);
            }
        }
    }
}

/*
 * Tests that DicomDataSet.GetImage turns pixel data built in memory into a RasterImage with the
 * expected depth, sign, values, byte order and frame. MakeDataSet builds a minimal data set and
 * packs the samples into PixelData, and ReadRow reads one image row back as integers so each
 * theory compares plain arrays. Both helpers work through raw pointers into the image buffer,
 * hence the unsafe class.
 */
using System;
using System.Linq;
using Leadtools;
using Leadtools.Dicom;
using Wellevia.Dicom;
using Xunit;

namespace Wellevia.Imaging.Tests {
    public unsafe class GetImageTests {
        // Samples row by row, frame by frame, plus the tags given as tag, value pairs.
        internal static DicomDataSet MakeDataSet(int rows, int columns, int bitsAllocated, int[] samples,
            params object[] tagValues) {
            var set = new DicomDataSet();
            set.Initialize(DicomClassType.DXImageForPresentation);
            set.SetIntValue(set.InsertElement(DicomTagType.Rows), rows);
            set.SetIntValue(set.InsertElement(DicomTagType.Columns), columns);
            set.SetShortValue(set.InsertElement(DicomTagType.BitsAllocated), (short) bitsAllocated);
            // Pairs are read two at a time, so tagValues needs even length with a DicomTagType at
            // each even index; the value goes to SetValue boxed as given (int, double or string).
            for (int i = 0; i < tagValues.Length; i += 2)
                set.SetValue(set.InsertElement((DicomTagType) tagValues[i]), tagValues[i + 1]);
            // Only 8 and 16 bits are packed: two 16-bit samples take 4 bytes, two 8-bit samples
            // take 2.
            var bytes = new byte[samples.Length*bitsAllocated/8];
            for (int i = 0; i < samples.Length; i++) {
                // The low 16 bits go in BitConverter's byte order at offset 2*i, so on a
                // little-endian machine 0xF123 is written as 0x23, 0xF1.
                if (bitsAllocated == 16) BitConverter.GetBytes((ushort) samples[i]).CopyTo(bytes, 2*i);
                else bytes[i] = (byte) samples[i];
            }
            set.SetBinaryValue(set.InsertElement(DicomTagType.PixelData), bytes);
            return set;
        }

        internal static int[] ReadRow(RasterImage image, int y) {
            // 16 bits gives width*2/2 = width values, 8 bits gives width, and 24 bits gives
            // width*3, so an RGB row comes back byte by byte.
            int count = image.Width*((image.BitsPerPixel + 7)/8)/(image.BitsPerPixel == 16 ? 2 : 1);
            // Rows are BytesPerLine apart, which may include padding past the last pixel.
            var row = (byte*) image.Data + y*image.BytesPerLine;
            var result = new int[count];
            for (int x = 0; x < count; x++)
                result[x] = image.BitsPerPixel == 16
                    ? (image.Signed ? ((short*) row)[x] : (int) ((ushort*) row)[x])
                    : (image.Signed ? (sbyte) row[x] : (int) row[x]);
            return result;
        }

        [Theory]
        [InlineData(16, 12, 0, new[] {0xF123, 0x0FFF}, new[] {0x123, 0xFFF})]
        [InlineData(16, 12, 1, new[] {0xF7FF, 0x0800, 0x0FFF}, new[] {2047, -2048, -1})]
        [InlineData(8, 6, 1, new[] {0x1F, 0xE0}, new[] {31, -32})]
        public void BitsStoredMasksAndSignExtends(int bitsAllocated, int bitsStored, int pixelRepresentation,
            int[] stored, int[] expected) {
            // With 12 bits stored, 0xF123 is expected as 0x123. When signed, 0x0800 is the 12-bit
            // sign bit, giving -2048; for 6 of 8 bits, 0xE0 keeps 0x20 and becomes -32.
            using (var set = MakeDataSet(1, stored.Length, bitsAllocated, stored, DicomTagType.BitsStored, bitsStored,
                DicomTagType.PixelRepresentation, pixelRepresentation))
            using (var image = set.GetImage(null, 0, 0, RasterByteOrder.Bgr, DicomGetImageFlags.None)) {
                Assert.Equal(bitsAllocated, image.BitsPerPixel);
                Assert.Equal(pixelRepresentation == 1, image.Signed);
                Assert.Equal(expected, ReadRow(image, 0));
            }
        }

        // Unsigned pixels keep their value after a rescale turns an earlier one negative.
        [Theory]
        [InlineData(DicomGetImageFlags.AutoApplyModalityLut, 16, 2.0, -1000.0, new[] {100, 600}, true, new[] {-800, 200})]
        [InlineData(DicomGetImageFlags.None, 16, 2.0, -1000.0, new[] {100, 600}, false, new[] {100, 600})]
        [InlineData(DicomGetImageFlags.AutoApplyModalityLut, 12, 1.0, -1024.0, new[] {0, 4095, 2048}, true, new[] {-1024, 3071, 1024})]
        public void ModalityLutRescalesIntoASignedImage(DicomGetImageFlags flags, int bitsStored, double slope,
            double intercept, int[] stored, bool signed, int[] expected) {
            // With the LUT flag each value is expected as slope*stored+intercept, so 2*100-1000 =
            // -800 forces a signed image; without it the stored values stay unsigned.
            using (var set = MakeDataSet(1, stored.Length, 16, stored, DicomTagType.BitsStored, bitsStored,
                DicomTagType.RescaleSlope, slope, DicomTagType.RescaleIntercept, intercept))
            using (var image = set.GetImage(null, 0, 0, RasterByteOrder.Bgr, flags)) {
                Assert.Equal(signed, image.Signed);
                Assert.Equal(expected, ReadRow(image, 0));
                Assert.Equal(expected.Min(), image.MinValue);
                Assert.Equal(expected.Max(), image.MaxValue);
            }
        }

        // Two pixels, red 1 green 2 blue 3 and 4 5 6, interleaved or plane by plane.
        [Theory]
        [InlineData(0, RasterByteOrder.Bgr, new[] {1, 2, 3, 4, 5, 6}, new[] {3, 2, 1, 6, 5, 4})]
        [InlineData(1, RasterByteOrder.Bgr, new[] {1, 4, 2, 5, 3, 6}, new[] {3, 2, 1, 6, 5, 4})]
        [InlineData(0, RasterByteOrder.Rgb, new[] {1, 2, 3, 4, 5, 6}, new[] {1, 2, 3, 4, 5, 6})]
        public void RgbComesInTheAskedOrder(int planar, RasterByteOrder order, int[] stored, int[] expected) {
            // Expected bytes are in memory order, so Bgr puts blue 3 first; planar data (all reds,
            // then greens, then blues) is expected interleaved like the first case.
            using (var set = MakeDataSet(1, 2, 8, stored, DicomTagType.SamplesPerPixel, 3,
                DicomTagType.PlanarConfiguration, planar, DicomTagType.PhotometricInterpretation, "RGB"))
            using (var image = set.GetImage(null, 0, 0, order, DicomGetImageFlags.AutoApplyModalityLut)) {
                Assert.Equal(24, image.BitsPerPixel);
                Assert.Equal(expected, ReadRow(image, 0));
            }
        }

        [Fact]
        public void IndexSelectsTheFrame() {
            // Frame 0 holds 1, 2 and frame 1 holds 3, 4; index 1 selects the second.
            using (var set = MakeDataSet(1, 2, 8, new[] {1, 2, 3, 4}, DicomTagType.NumberOfFrames, 2))
            using (var image = set.GetImage(null, 1, 0, RasterByteOrder.Bgr, DicomGetImageFlags.None))
                Assert.Equal(new[] {3, 4}, ReadRow(image, 0));
        }
    }
}

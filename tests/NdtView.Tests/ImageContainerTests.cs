/*
 * Tests ImageContainer as the viewer uses it. The Open helper builds a tiny 4x2 monochrome data
 * set, saves it to a temporary file and loads it back, so the container only sees what survives a
 * real save and load. The tests check how the display window (center, width, inversion) is chosen
 * from the tags or from the pixels, that Reset brings back both the transform and the lookup
 * table, that pan offsets are clamped, and how ImageLutEx turns center and width into low and high
 * bounds.
 */
using System;
using System.Drawing;
using System.IO;
using Leadtools.Dicom;
using Wellevia.Dicom;
using Wellevia.Imaging;
using Wellevia.NdtView;
using Xunit;

namespace NdtView.Tests {
    public class ImageContainerTests {
        // A 4x2 image whose first pixel is min and last is max, the rest min; saved and loaded
        // back as the program opens files.
        static ImageContainer Open(int bits, string photometric, int? center, int? width, int min, int max) {
            DicomDataSet set = new DicomDataSet();
            set.Initialize(DicomClassType.DXImageForPresentation);
            set.SetShortValue(set.InsertElement(DicomTagType.Rows), 2);
            set.SetShortValue(set.InsertElement(DicomTagType.Columns), 4);
            // BitsAllocated is rounded up to a whole byte count. For example, 12 bits stored are
            // kept in 16 allocated, and 8 stay in 8.
            set.SetShortValue(set.InsertElement(DicomTagType.BitsAllocated), (short)(bits > 8 ? 16 : 8));
            set.SetShortValue(set.InsertElement(DicomTagType.BitsStored), (short)bits);
            set.SetStringValue(set.InsertElement(DicomTagType.PhotometricInterpretation), photometric);
            // width.Value is read whenever a center is given, so callers pass both or neither.
            // Passing none leaves the container to derive the window from the pixels.
            if (center != null) {
                set.SetDoubleValue(set.InsertElement(DicomTagType.WindowCenter), center.Value);
                set.SetDoubleValue(set.InsertElement(DicomTagType.WindowWidth), width.Value);
            }
            // Pixels are written low byte first, two bytes each above 8 bits. For example, max
            // 3000 in the 12-bit case is written as 0xB8 then 0x0B, and only index 7, the last of
            // the 4x2 = 8 pixels, holds it.
            int size = bits > 8 ? 2 : 1;
            byte[] pixels = new byte[8 * size];
            for (int i = 0; i < 8; i++) {
                int v = (i == 7) ? max : min;
                pixels[i * size] = (byte)v;
                if (size == 2) pixels[i * size + 1] = (byte)(v >> 8);
            }
            set.SetBinaryValue(set.InsertElement(DicomTagType.PixelData), pixels);

            // A fresh GUID name keeps tests that run in parallel from sharing a file.
            string name = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dcm");
            try {
                set.Save(name);
                DicomDataSet loaded = new DicomDataSet();
                loaded.Load(name);
                // The container is built before the finally block deletes the file, so it must not
                // need the file afterwards.
                return new ImageContainer(loaded);
            } finally {
                File.Delete(name);
            }
        }

        [Fact]
        public void ShippedSampleOpensWithItsWindow() {
            DicomDataSet set = new DicomDataSet();
            // The sample is read from the Samples folder next to the test assembly, so it must be
            // copied to the build output.
            set.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", "Sample.dcm"));
            using (ImageContainer container = new ImageContainer(set)) {
                Assert.Equal(64, container.Image.Width);
                Assert.Equal(63000, container.Image.MaxValue);
                Assert.Equal(32000, container.Lut.Center);
                Assert.Equal(64000, container.Lut.Width);
                Assert.False(container.Lut.Inversion);
            }
        }

        // The stored window wins; without it the image's range is used, widened to 2 when flat;
        // 8 bits stored ignore both and take the full range.
        [Theory]
        [InlineData(16, "MONOCHROME2", 1000, 500, 100, 3000, 1000, 500, false)]
        [InlineData(12, "MONOCHROME1", null, null, 100, 3000, 1550, 2900, true)]
        [InlineData(16, "MONOCHROME2", null, null, 500, 500, 501, 2, false)]
        [InlineData(8, "MONOCHROME2", 100, 50, 10, 200, 128, 256, false)]
        public void WindowComesFromTagsOrImage(int bits, string photometric, int? center, int? width, int min, int max,
            int expectedCenter, int expectedWidth, bool expectedInversion) {
            using (ImageContainer container = Open(bits, photometric, center, width, min, max)) {
                // Tracing the rows: a stored window 1000/500 is used as is. With no window,
                // 100..3000 gives center 1550 and width 2900, and MONOCHROME1 turns on inversion.
                // A flat image of 500 gives width 2 and center 501. With 8 bits stored, the stored
                // 100/50 is ignored in favor of 128/256.
                Assert.Equal(expectedCenter, container.Lut.Center);
                Assert.Equal(expectedWidth, container.Lut.Width);
                Assert.Equal(expectedInversion, container.Lut.Inversion);
            }
        }

        [Fact]
        public void ResetRestoresTransformAndLut() {
            using (ImageContainer container = Open(16, "MONOCHROME2", 1000, 500, 0, 2000)) {
                // The clone is a separate object, so the later Assert.Equal passes only if
                // ImageLutEx equality compares values rather than references.
                ImageLutEx original = container.Lut.Clone();
                // Twice, so edits after a reset must not reach the saved original either.
                for (int i = 0; i < 2; i++) {
                    // The transform is read, edited and assigned back through the setter, so the
                    // container applies the change in the same way a user edit would.
                    ImageTransform transform = container.Transform;
                    transform.ScaleFactor = 2;
                    transform.Rotation = 1;
                    container.Transform = transform;
                    container.Lut.Center = 5;
                    container.Lut.Inversion = true;

                    // Reset must undo both the transform and the table edits made just above,
                    // including Center 5 and Inversion true.
                    container.Reset();
                    Assert.True(container.Transform.IsIdentity);
                    Assert.Equal(original, container.Lut);
                }
            }
        }

        // The 4x2 image at scale 3 may move by 4 and 2 either way; at scale 1 it may not move.
        [Theory]
        [InlineData(3, 100, -100, 4, -2)]
        [InlineData(1, 5, 5, 0, 0)]
        public void OffsetIsClampedToRange(float scale, float x, float y, float expectedX, float expectedY) {
            using (ImageContainer container = Open(16, "MONOCHROME2", 1000, 500, 0, 2000)) {
                // The expected limits match half of each side's growth: 4 × (3 − 1) / 2 = 4 across
                // and 2 × (3 − 1) / 2 = 2 down. So 100 becomes 4, −100 becomes −2, and at scale 1
                // any offset becomes 0.
                container.Transform = new ImageTransform { ScaleFactor = scale, Offset = new PointF(x, y) };
                Assert.Equal(new PointF(expectedX, expectedY), container.Transform.Offset);
            }
        }

        [Fact]
        public void CenterAndWidthGiveLowAndHigh() {
            // Half of width 501 is taken as 250, so Low is 1000 − 250 = 750 and High is 1000 + 250
            // = 1250.
            ImageLutEx lut = new ImageLutEx(12) { Width = 501, Center = 1000 };
            Assert.Equal(750, lut.Low);
            Assert.Equal(1250, lut.High);
        }
    }
}

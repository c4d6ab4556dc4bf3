/*
 * Tests ImageViewer and MagnifierControl on a shown form, rendering them with DrawToBitmap and
 * reading single pixels. One test loads a DICOM file saved through GetImageTests.MakeDataSet and
 * checks both coordinate mappings under rotation and zoom. The other puts a magnifier on the
 * viewer and checks which image region it shows.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Leadtools;
using Leadtools.Dicom;
using Wellevia.Dicom;
using Xunit;

namespace Wellevia.Imaging.Tests {
    public class ImageViewerTests {
        // Shows the image in a 120x100 viewer on a form.
        static void InForm(RasterImage image, ImageLut lut, Action<ImageViewer> check) {
            // The image is disposed along with the form and viewer once check returns.
            using (image)
            using (var form = new Form {ClientSize = new Size(120, 100)})
            using (var viewer = new ImageViewer {Bounds = new Rectangle(0, 0, 120, 100), Image = image, Lut = lut}) {
                form.Controls.Add(viewer);
                form.Show();
                check(viewer);
            }
        }

        static Bitmap Draw(Control control) {
            var bitmap = new Bitmap(control.Width, control.Height);
            // The caller disposes the returned bitmap.
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        [Fact]
        public void ShowsASavedDicomFileThroughTheWindow() {
            // 4x4 pixels in 2x2 quadrants, 12 of 16 bits stored.
            var quadrants = new[] {100, 1000, 2000, 4000};
            var samples = new int[16];
            // i/8*2 picks the top or bottom pair, i%4/2 the left or right: i = 10 (row 2, column
            // 2) gives 2+1 = 3, value 4000.
            for (int i = 0; i < 16; i++) samples[i] = quadrants[i/8*2 + i%4/2];
            string file = Path.GetTempFileName();
            RasterImage image;
            try {
                using (var set = GetImageTests.MakeDataSet(4, 4, 16, samples, DicomTagType.BitsStored, 12))
                    set.Save(file);
                using (var loaded = new DicomDataSet()) {
                    loaded.Load(file);
                    // The image is taken before the finally deletes the file.
                    image = loaded.GetImage(null, 0, 0, RasterByteOrder.Bgr, DicomGetImageFlags.AutoApplyModalityLut);
                }
            }
            finally {
                File.Delete(file);
            }

            InForm(image, new ImageLut {Low = 500, High = 3500}, viewer => {
                viewer.Transform = new ImageTransform {Rotation = 1, ScaleFactor = 1.5f};
                // In the 500..3500 window, 100 clamps to 0, 1000 gives 500/3000*255 = 42, 2000
                // gives 127 and 4000 clamps to 255.
                var greys = new[] {0, 42, 127, 255};
                using (var bitmap = Draw(viewer)) {
                    for (int q = 0; q < 4; q++) {
                        // Points inside each quadrant's visible part.
                        var centre = new PointF(0.9f + q%2*1.6f, 0.9f + q/2*1.6f);
                        PointF client = viewer.ImageToClient(centre);
                        PointF back = viewer.ClientToImage(client);
                        Assert.Equal(centre.X, back.X, 3);
                        Assert.Equal(centre.Y, back.Y, 3);
                        Assert.Equal(greys[q], bitmap.GetPixel((int) client.X, (int) client.Y).R);
                    }
                }
            });
        }

        [Fact]
        public void MagnifierPaintsTheZoomedPartUnderIt() {
            // 20x20 pixels in 10x10 quadrants: 40, 80 above 160, 240.
            var samples = new int[400];
            // i/200 picks the top or bottom ten rows, i%20/10 the left or right ten columns.
            for (int i = 0; i < 400; i++) samples[i] = new[] {40, 80, 160, 240}[i/200*2 + i%20/10];
            InForm(ImagePainterTests.MakeImage(8, false, 20, samples), new ImageLut(), viewer => {
                // Centred on image (8, 10) and zoomed twice, it covers image x 6..10, y 8..12.
                using (var magnifier = new MagnifierControl {Bounds = new Rectangle(30, 30, 40, 40), ZoomFactor = 2}) {
                    magnifier.Parent = viewer;
                    using (var bitmap = Draw(magnifier)) {
                        // At ten magnifier pixels per image pixel, (35, 5) sees image (9.5, 8.5),
                        // top left, and (35, 35) sees (9.5, 11.5), bottom left.
                        Assert.Equal(40, bitmap.GetPixel(35, 5).R);
                        Assert.Equal(160, bitmap.GetPixel(35, 35).R);
                    }
                    // Two pixels further it covers image x 6.4..10.4, y 8.4..12.4.
                    magnifier.Location = new Point(32, 32);
                    using (var bitmap = Draw(magnifier)) {
                        for (int y = 0; y < 40; y += 3) { var sb = new System.Text.StringBuilder(); for (int x = 0; x < 40; x += 2) sb.Append(bitmap.GetPixel(x, y).R.ToString().PadLeft(4)); Console.Error.WriteLine(sb); }
                        // Here (38, 5) sees image (10.2, 8.9), top right, and (38, 18) sees (10.2,
                        // 10.2), bottom right.
                        Assert.Equal(80, bitmap.GetPixel(38, 5).R);
                        Assert.Equal(240, bitmap.GetPixel(38, 18).R);
                    }
                }
            });
        }
    }
}

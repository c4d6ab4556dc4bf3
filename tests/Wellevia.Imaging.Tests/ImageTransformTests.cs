/*
 * Tests ImageTransform, which keeps a rotation in quarter turns, a vertical-flip flag, a scale
 * factor and an offset, and builds System.Drawing matrices from them. Map applies a matrix to one
 * point and rounds to three decimals so float error cannot break exact PointF equality.
 */
using System;
using System.Drawing;
using Wellevia.Imaging;
using Xunit;

namespace Wellevia.Imaging.Tests {
    public class ImageTransformTests {
        static PointF Map(System.Drawing.Drawing2D.Matrix matrix, float x, float y) {
            var points = new[] {new PointF(x, y)};
            // The matrix is disposed here, so each call needs a fresh one.
            using (matrix) matrix.TransformPoints(points);
            return new PointF((float) Math.Round(points[0].X, 3), (float) Math.Round(points[0].Y, 3));
        }

        [Theory]
        [InlineData(-1, 3)]
        [InlineData(5, 1)]
        [InlineData(-8, 0)]
        public void RotationIsNormalisedToQuarterTurns(int rotation, int expected) {
            // Rotation is expected modulo 4 in 0..3: -1 gives 3, 5 gives 1, -8 gives 0.
            Assert.Equal(expected, new ImageTransform {Rotation = rotation}.Rotation);
        }

        // A vertical flip at odd rotations and a horizontal flip at even ones add a half turn.
        [Theory]
        [InlineData(false, 0, 0)]
        [InlineData(false, 1, 3)]
        [InlineData(true, 0, 2)]
        [InlineData(true, 3, 3)]
        public void FlipsToggleTheFlagAndTurn(bool horizontal, int rotation, int expected) {
            var transform = new ImageTransform {Rotation = rotation};
            if (horizontal) transform.FlipHorizontal();
            else transform.FlipVertical();
            // Every case starts unflipped, so either flip must leave the flag set; a horizontal
            // flip at rotation 3 keeps 3, a vertical one at rotation 1 gives 3.
            Assert.True(transform.IsVerticalFlipping);
            Assert.Equal(expected, transform.Rotation);
        }

        // Viewport 200x100 and image 100x100 fit at 1:1, centred at x 50.
        [Theory]
        [InlineData(0, false, 1, 0, 0, 0, 50, 0)]
        [InlineData(0, false, 1, 0, 100, 100, 150, 100)]
        [InlineData(0, true, 1, 0, 0, 0, 50, 99)]
        [InlineData(1, false, 1, 0, 0, 0, 149, 0)]
        [InlineData(1, false, 1, 0, 100, 100, 49, 100)]
        [InlineData(0, false, 2, 10, 0, 0, 10, -50)]
        public void GetMatrixMapsImageToViewport(int rotation, bool flip, float scale, float offsetX, float x,
            float y, float expectedX, float expectedY) {
            // Image centre (50, 50) lands at viewport (100, 50). At scale 2 image (0, 0) goes to
            // (0, -50), and offset 10 gives (10, -50). The flip sends y 0 to 99.
            var transform = new ImageTransform {
                Rotation = rotation, IsVerticalFlipping = flip, ScaleFactor = scale, Offset = new PointF(offsetX, 0)
            };
            Assert.Equal(new PointF(expectedX, expectedY),
                Map(transform.GetMatrix(new RectangleF(0, 0, 200, 100), new Size(100, 100)), x, y));
        }

        [Theory]
        [InlineData(0, true, 10, 20, 10, 79)]
        [InlineData(2, false, 0, 0, 199, 99)]
        [InlineData(1, true, 0, 0, 50, -50)]
        public void GetFlipRotateMatrixFlipsThenTurnsAboutTheCentre(int rotation, bool flip, float x, float y,
            float expectedX, float expectedY) {
            var transform = new ImageTransform {Rotation = rotation, IsVerticalFlipping = flip};
            // Rotation 2 sends (0, 0) to (199, 99), so turns are about (99.5, 49.5); a flip then
            // quarter turn sends (0, 0) via (0, 99) to (50, -50).
            Assert.Equal(new PointF(expectedX, expectedY),
                Map(transform.GetFlipRotateMatrix(new RectangleF(0, 0, 200, 100)), x, y));
        }

        [Fact]
        public void ScaleFactorDefaultsToOneAndRejectsNonPositive() {
            var transform = new ImageTransform();
            Assert.Equal(1, transform.ScaleFactor);
            Assert.True(transform.IsIdentity);
            // Zero is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => transform.ScaleFactor = 0);
        }
    }
}

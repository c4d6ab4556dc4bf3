// Stand-in for the commercial DICOM SDK's image decoding, written from the call in NdtView's
// ImageContainer.
using System;

namespace Leadtools.Dicom {
    [Flags]
    public enum DicomGetImageFlags {
        None = 0,
        AutoApplyModalityLut = 1
    }

    public partial class DicomDataSet {
        /// <summary>
        /// Decodes frame index of native pixel data (element, or the top-level Pixel Data when
        /// null): 8 or 16 bits allocated, masked to Bits Stored and sign-extended when Pixel
        /// Representation is 1; grey, or three 8-bit samples made into a 24-bit image in the given
        /// order. Other layouts throw. bitsPerPixel 0 keeps that depth. With AutoApplyModalityLut
        /// grey values are rescaled, and the image is signed when any value falls below 0.
        /// </summary>
        public unsafe RasterImage GetImage(DicomElement element, int index, int bitsPerPixel, RasterByteOrder order,
            DicomGetImageFlags flags) {
            if (element == null) element = FindFirstElement(null, DicomTagType.PixelData, false);
            int rows = GetImageValue(DicomTagType.Rows, null);
            int columns = GetImageValue(DicomTagType.Columns, null);
            int samples = GetImageValue(DicomTagType.SamplesPerPixel, 1);
            int allocated = GetImageValue(DicomTagType.BitsAllocated, null);
            int stored = GetImageValue(DicomTagType.BitsStored, allocated);
            bool signed = GetImageValue(DicomTagType.PixelRepresentation, 0) == 1;
            bool planar = GetImageValue(DicomTagType.PlanarConfiguration, 0) == 1;
            if (!(samples == 1 && (allocated == 8 || allocated == 16)) && !(samples == 3 && allocated == 8)) {
                throw new NotSupportedException("Only 8 or 16-bit grey and 8-bit three-sample images are supported");
            }
            int depth = (samples == 3) ? 24 : allocated;
            if (bitsPerPixel != 0 && bitsPerPixel != depth) {
                throw new NotSupportedException("Only the image's own depth is supported");
            }

            double slope = 1, intercept = 0;
            if ((flags & DicomGetImageFlags.AutoApplyModalityLut) != 0 && samples == 1) {
                slope = GetDoubleValue(FindFirstElement(null, DicomTagType.RescaleSlope, false), 0, 1)?[0] ?? 1;
                intercept = GetDoubleValue(FindFirstElement(null, DicomTagType.RescaleIntercept, false), 0, 1)?[0] ?? 0;
            }

            int bytes = allocated / 8;
            int count = rows * columns * samples;
            byte[] data = GetBinaryValue(element, (int)element.Length);
            int offset = index * count * bytes;
            int[] values = new int[count];
            bool negative = false;
            for (int i = 0; i < count; i++) {
                int raw = (bytes == 2) ? data[offset + 2 * i] | data[offset + 2 * i + 1] << 8 : data[offset + i];
                raw &= (1 << stored) - 1;
                if (signed && (raw >> (stored - 1)) != 0) raw -= 1 << stored;
                values[i] = (int)Math.Round(raw * slope + intercept);
                if (values[i] < 0) negative = true;
            }
            signed |= negative;

            // Values beyond the depth's range are clamped.
            int min = signed ? -(1 << (allocated - 1)) : 0;
            int max = signed ? (1 << (allocated - 1)) - 1 : (1 << allocated) - 1;
            RasterImage image = new RasterImage(columns, rows, depth, signed);
            for (int y = 0; y < rows; y++) {
                for (int x = 0; x < columns; x++) {
                    for (int s = 0; s < samples; s++) {
                        int v = values[planar ? (s * rows + y) * columns + x : (y * columns + x) * samples + s];
                        v = Math.Max(min, Math.Min(max, v));
                        int c = (order == RasterByteOrder.Bgr) ? samples - 1 - s : s;
                        byte* p = (byte*)image.Data + y * image.BytesPerLine + (x * samples + c) * bytes;
                        if (bytes == 2) {
                            *(short*)p = (short)v;
                        } else {
                            *p = (byte)v;
                        }
                    }
                }
            }
            return image;
        }

        // A missing value throws when no default is given.
        private int GetImageValue(DicomTagType tag, int? defaultValue) {
            int[] value = GetIntValue(FindFirstElement(null, tag, false), 0, 1);
            return (value != null) ? value[0] : defaultValue.Value;
        }
    }
}

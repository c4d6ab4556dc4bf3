/*
 * Feeds DicomDataSet.Load with bytes written by hand through DataSetWriter. This checks that
 * sequences of undefined length, delimiters, padded text and word byte order are read correctly in
 * syntaxes that a plain Save does not produce, and that data in a compressed transfer syntax is
 * refused.
 */
using System;
using Leadtools.Dicom;
using Xunit;

namespace Wellevia.Dicom.Tests {
    public class DicomReadingTests {
        [Theory]
        [InlineData(false, false, DicomUidType.ImplicitVRLittleEndian)]
        [InlineData(true, true, DicomUidType.ExplicitVRBigEndian)]
        public void HandWrittenSetLoadsInEachSyntax(bool explicitVR, bool bigEndian, string transferSyntax) {
            DataSetWriter writer = new DataSetWriter(explicitVR, bigEndian);
            // Both the sequence and its item use the undefined length 0xFFFFFFFF and are closed by
            // an item delimiter and a sequence delimiter of length 0.
            writer.Element(0x00081140, "SQ", new byte[0], 0xFFFFFFFF)
                .Tag(0xFFFEE000, 0xFFFFFFFF)
                .Text(0x00081155, "UI", "1.2.3\0")
                .Tag(0xFFFEE00D, 0)
                .Tag(0xFFFEE0DD, 0)
                .Text(0x00100010, "PN", "Doe^John")
                .Element(0x00280010, "US", writer.Numbers(2, 512))
                .Text(0x00280030, "DS", "0.5\\0.25")
                .Element(0x7FE00010, "OW", writer.Numbers(2, 0x0102, 0x0304));

            DicomDataSet set = new DicomDataSet();
            // The bytes have no preamble or meta header, so the loader must work out the syntax
            // from the data itself.
            set.Load(writer.Bytes);
            Assert.Equal(transferSyntax, set.GetVR());
            Assert.Equal("1.2.3", set.GetStringValue(set.FindFirstElement(DicomTagType.ReferencedSOPInstanceUID)));
            Assert.Equal("Doe^John", set.GetStringValue(set.FindFirstElement(DicomTagType.PatientName)));
            Assert.Equal((short)512, set.GetShortValue(set.FindFirstElement(DicomTagType.Rows)));
            Assert.Equal(new[] { 0.5, 0.25 }, set.GetDoubleValue(set.FindFirstElement(DicomTagType.PixelSpacing), 0, 2));
            // The words 0x0102 and 0x0304 come back as 2, 1, 4, 3 in both byte orders, so the
            // binary value is always little endian.
            Assert.Equal(new byte[] { 2, 1, 4, 3 }, set.GetBinaryValue(set.FindFirstElement(DicomTagType.PixelData)));
        }

        [Fact]
        public void CompressedTransferSyntaxIsNotLoaded() {
            DataSetWriter writer = new DataSetWriter(true, false);
            // A 128-byte preamble and the DICM marker come first, then a transfer syntax that is
            // none of the three uncompressed ones.
            writer.Raw(new byte[128]).Raw(new byte[] { (byte)'D', (byte)'I', (byte)'C', (byte)'M' })
                .Text(0x00020010, "UI", "1.2.840.10008.1.2.4.50")
                .Text(0x00100010, "PN", "Doe^John");
            Assert.ThrowsAny<Exception>(() => new DicomDataSet().Load(writer.Bytes));
        }
    }
}

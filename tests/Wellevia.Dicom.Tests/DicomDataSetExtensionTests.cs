/*
 * Exercises the Wellevia.Dicom helpers that sit on top of DicomDataSet. Values go in through
 * TestData.Insert, which picks a setter by the value's runtime type, and come back out through the
 * typed getters, often after a save to a temporary file and a reload. Other tests cover file
 * sniffing, merging and deep copying, tree search in tag order, character set decoding, date
 * ranges, and the text listing that ToStringArray produces. Together they pin down the round-trip
 * rules that the viewer and the parameter classes rely on.
 */
using System;
using System.IO;
using System.Text;
using Leadtools.Dicom;
using Xunit;

namespace Wellevia.Dicom.Tests {
    public class DicomDataSetExtensionTests {
        [Fact]
        public void SavedSetIsDicomAndLoadsWithItsValues() {
            DicomDataSet set = new DicomDataSet();
            // The test never inserts the SOP Class UID it checks after loading, so that value must
            // come from Initialize.
            set.Initialize(DicomClassType.DXImageForPresentation);
            string uid = DicomUidService.CreateUid();
            TestData.Insert(set, DicomTagType.SOPInstanceUID, uid);
            TestData.Insert(set, DicomTagType.PatientName, "Doe^John");
            // The boxed type selects the setter: short, int, double, DateTime and byte[] each take
            // their own path.
            TestData.Insert(set, DicomTagType.Rows, (short)512);
            TestData.Insert(set, DicomTagType.InstanceNumber, 7);
            TestData.Insert(set, DicomTagType.WindowCenter, 1024.5);
            TestData.Insert(set, DicomTagType.StudyDate, new DateTime(2024, 2, 29));
            TestData.Insert(set, DicomTagType.PixelData, new byte[] { 1, 2, 3, 4 });
            string name = TestData.TempFile();
            try {
                set.Save(name);
                Assert.True(DicomDataSetExtension.IsDicomFile(name));
                DicomDataSet loaded = new DicomDataSet();
                loaded.Load(name);

                // GetVR returns the transfer syntax UID string, which shows that a plain Save
                // writes explicit VR little endian.
                Assert.Equal(DicomUidType.ExplicitVRLittleEndian, loaded.GetVR());
                Assert.Equal(uid, loaded.GetStringValue(loaded.FindFirstElement(DicomTagType.SOPInstanceUID)));
                Assert.Equal("1.2.840.10008.5.1.4.1.1.1.1", loaded.GetStringValue(loaded.FindFirstElement(DicomTagType.SOPClassUID)));
                Assert.Equal("Doe^John", loaded.GetStringValue(loaded.FindFirstElement(DicomTagType.PatientName)));
                Assert.Equal((short)512, loaded.GetShortValue(loaded.FindFirstElement(DicomTagType.Rows)));
                Assert.Equal(7, loaded.GetIntValue(loaded.FindFirstElement(DicomTagType.InstanceNumber)));
                Assert.Equal(1024.5, loaded.GetDoubleValue(loaded.FindFirstElement(DicomTagType.WindowCenter)));
                // The leap day 2024-02-29 checks that the date is stored and parsed as a real
                // calendar date.
                Assert.Equal(new DateTime(2024, 2, 29), loaded.GetDateValue(loaded.FindFirstElement(DicomTagType.StudyDate)));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, loaded.GetBinaryValue(loaded.FindFirstElement(DicomTagType.PixelData)));
            } finally {
                File.Delete(name);
            }
        }

        [Fact]
        public void IsDicomFileProbesSetsWithoutPreambleAndRejectsOtherFiles() {
            DicomDataSet set = new DicomDataSet();
            TestData.Insert(set, DicomTagType.PatientName, "Doe^John");
            string dicom = TestData.TempFile(), text = TestData.TempFile(), zeros = TestData.TempFile();
            try {
                // Only ExplicitVR is passed, without MetaHeaderPresent, so the file has no
                // preamble. IsDicomFile must still accept it by probing the elements themselves.
                set.Save(dicom, DicomDataSetSaveFlags.ExplicitVR);
                // Both of these files are 200 bytes, longer than a 128-byte preamble plus a 4-byte
                // marker, so a length check alone cannot reject them.
                File.WriteAllText(text, new string('x', 200));
                File.WriteAllBytes(zeros, new byte[200]);
                Assert.True(DicomDataSetExtension.IsDicomFile(dicom));
                Assert.False(DicomDataSetExtension.IsDicomFile(text));
                Assert.False(DicomDataSetExtension.IsDicomFile(zeros));
            } finally {
                File.Delete(dicom);
                File.Delete(text);
                File.Delete(zeros);
            }
        }

        [Fact]
        public void CopyReplacesSharedElementsAndCloneIsIndependent() {
            DicomDataSet set = new DicomDataSet(), source = new DicomDataSet();
            TestData.Insert(set, DicomTagType.PatientName, "Old");
            TestData.Insert(set, DicomTagType.PatientID, "42");
            set.SetStringValue(set.InsertElement(0x00091010L, DicomVRType.LO), "old private");
            TestData.Insert(source, DicomTagType.PatientName, "New");
            source.SetStringValue(source.InsertElement(0x00091010L, DicomVRType.LO), "new private");

            // Copy replaces the elements both sets share, including the private 0009:1010, and
            // keeps those found only in the target, such as Patient ID.
            set.Copy(source);
            // Lines are listed in tag order, and a private tag shows no name in parentheses.
            Assert.Equal(new[] { "0009:1010 = new private", "0010:0010 (Patient's Name) = New", "0010:0020 (Patient ID) = 42" },
                set.ToStringArray());

            DicomDataSet clone = set.Clone();
            // Editing the clone must leave the original at "42", which shows that Clone copies the
            // values rather than sharing elements.
            clone.SetStringValue(clone.FindFirstElement(DicomTagType.PatientID), "43");
            Assert.Equal("42", set.GetStringValue(set.FindFirstElement(DicomTagType.PatientID)));
            Assert.Equal("New", clone.GetStringValue(clone.FindFirstElement(DicomTagType.PatientName)));
        }

        [Fact]
        public void FindChildrenElementsFindsNestedMatchesInPreOrder() {
            DicomDataSet set = new DicomDataSet();
            DicomElement outer = set.InsertElement(DicomTagType.ReferencedImageSequence);
            DicomElement item1 = set.InsertChildElement(outer, DicomTagType.Item);
            DicomElement inner = set.InsertChildElement(item1, DicomTagType.ReferencedImageSequence);
            // "1" is inserted before "2", but the search returns "2" first. Children are kept in
            // tag order, and the nested sequence (0008:1140) sorts before 0008:1155, so its item
            // is visited first.
            set.SetStringValue(set.InsertChildElement(item1, DicomTagType.ReferencedSOPInstanceUID), "1");
            set.SetStringValue(set.InsertChildElement(set.InsertChildElement(inner, DicomTagType.Item), DicomTagType.ReferencedSOPInstanceUID), "2");
            set.SetStringValue(set.InsertChildElement(set.InsertChildElement(outer, DicomTagType.Item), DicomTagType.ReferencedSOPInstanceUID), "3");
            set.SetStringValue(set.InsertChildElement(item1, 0x00091010L, DicomVRType.LO), "private");

            // A null parent searches the whole set, and a match inside another match is returned
            // too, outer before inner.
            Assert.Equal(new[] { outer, inner }, set.FindChildrenElements(null, DicomTagType.ReferencedImageSequence));
            Assert.Equal(new[] { "2", "1", "3" }, Array.ConvertAll(set.FindChildrenElements(null, DicomTagType.ReferencedSOPInstanceUID), e => set.GetStringValue(e)));
            // A private tag given as a long number is found below the given parent.
            Assert.Equal(new[] { "private" }, Array.ConvertAll(set.FindChildrenElements(outer, 0x00091010L), e => set.GetStringValue(e)));
        }

        [Fact]
        public void FindPixelSpacingElementFallsBackToImagerPixelSpacing() {
            DicomDataSet set = new DicomDataSet();
            DicomElement imager = TestData.Insert(set, DicomTagType.ImagerPixelSpacing, "0.2\\0.2");
            // Assert.Same requires the very element object that insertion returned. Imager Pixel
            // Spacing is used only while Pixel Spacing is absent.
            Assert.Same(imager, set.FindPixelSpacingElement());
            DicomElement pixel = TestData.Insert(set, DicomTagType.PixelSpacing, "0.1\\0.1");
            Assert.Same(pixel, set.FindPixelSpacingElement());
        }

        [Fact]
        public void StringsAreDecodedBySpecificCharacterSet() {
            DicomDataSet set = new DicomDataSet();
            DicomElement name = set.InsertElement(DicomTagType.PatientName);
            // With no Specific Character Set, the round trip shows that GetStringValue decodes the
            // bytes as code page 949.
            set.SetBinaryValue(name, Encoding.GetEncoding(949).GetBytes("홍길동"));
            Assert.Equal("홍길동", set.GetStringValue(name));

            // ISO_IR 192 is the DICOM term for UTF-8, so from here on the same element is read as
            // UTF-8.
            TestData.Insert(set, DicomTagType.SpecificCharacterSet, "ISO_IR 192");
            set.SetBinaryValue(name, Encoding.UTF8.GetBytes("Ünal^José"));
            Assert.Equal("Ünal^José", set.GetStringValue(name));
            Assert.Equal("Ünal^José", set.GetConvertValue2(name));

            DicomElement spacing = TestData.Insert(set, DicomTagType.PixelSpacing, "0.50\\0.5");
            // For a decimal string, GetConvertValue2 normalizes each number, so "0.50" becomes
            // "0.5" while the backslash separator stays.
            Assert.Equal("0.5\\0.5", set.GetConvertValue2(spacing));
        }

        [Theory]
        [InlineData("2024-01-02", "2024-03-04")]
        [InlineData("2024-01-02", null)]
        [InlineData(null, "2024-03-04")]
        [InlineData("2024-01-02", "2024-01-02")]
        public void DateRangeSurvivesRoundTrip(string start, string end) {
            DateTime? startDate = (start != null) ? DateTime.Parse(start) : (DateTime?)null;
            DateTime? endDate = (end != null) ? DateTime.Parse(end) : (DateTime?)null;
            DicomDataSet set = new DicomDataSet();
            // A two-element DateTime?[] is stored as a range. A null at either end leaves that end
            // open, and equal ends must still read back as two equal dates.
            DicomElement element = TestData.Insert(set, DicomTagType.StudyDate, new[] { startDate, endDate });

            DateTime? readStart, readEnd;
            Assert.True(set.GetDateRangeValue(element, out readStart, out readEnd));
            Assert.Equal(startDate, readStart);
            Assert.Equal(endDate, readEnd);
        }

        [Fact]
        public void DateAndTimeSurviveRoundTripAndUnknownTypesThrow() {
            DicomDataSet set = new DicomDataSet();
            DicomElement date = TestData.Insert(set, DicomTagType.StudyDate, new DateTime(2023, 12, 31));
            // The 250 milliseconds must survive the round trip, so the time is written with
            // fractional seconds.
            DicomElement time = TestData.Insert(set, DicomTagType.StudyTime, new TimeSpan(0, 23, 59, 58, 250));
            Assert.Equal(new DateTime(2023, 12, 31), set.GetDateValue(date));
            Assert.Equal(new TimeSpan(0, 23, 59, 58, 250), set.GetTimeValue(time));
            // A float is refused for a date element, and so is a one-element DateTime?[], unlike
            // the two-element arrays the range test accepts.
            Assert.Throws<ArgumentException>(() => set.SetValue(date, 1.5f));
            Assert.Throws<ArgumentException>(() => set.SetValue(date, new DateTime?[] { DateTime.Today }));
        }

        [Fact]
        public void ToStringArrayListsTagsNamesAndValues() {
            DicomDataSet set = new DicomDataSet();
            TestData.Insert(set, DicomTagType.PatientName, "Doe^John");
            // A 150-character value is listed as "... (150 bytes)" instead of its text, and the
            // 16-byte Pixel Data does not appear in the expected lists at all.
            TestData.Insert(set, DicomTagType.StudyDescription, new string('x', 150));
            TestData.Insert(set, DicomTagType.PixelData, new byte[16]);
            DicomElement sequence = set.InsertElement(DicomTagType.ReferencedImageSequence);
            set.SetStringValue(set.InsertChildElement(set.InsertChildElement(sequence, DicomTagType.Item), DicomTagType.ReferencedSOPInstanceUID), "1.2.3");
            DicomElement at = set.InsertElement(0x00091010L, DicomVRType.AT);
            // Two 16-bit words make a single attribute tag value, which the count of 1 and the
            // "0028:0010" display confirm.
            set.SetShortValue(at, new short[] { 0x0028, 0x0010 }, 2);

            Assert.Equal(1, set.GetElementValueCount(at));
            Assert.Equal(new[] {
                "0008:1030 (Study Description) = ... (150 bytes)",
                "0008:1140 (Referenced Image Sequence) = [Sequence]",
                "0009:1010 = 0028:0010",
                "0010:0010 (Patient's Name) = Doe^John" }, set.ToStringArray());
            // With true, sequence items and their children are listed too, indented one space per
            // level, and the item tag is shown in lowercase hex with an empty value.
            Assert.Equal(new[] {
                "0008:1030 (Study Description) = ... (150 bytes)",
                "0008:1140 (Referenced Image Sequence) = [Sequence]",
                " fffe:e000 (Item) = ",
                "  0008:1155 (Referenced SOP Instance UID) = 1.2.3",
                "0009:1010 = 0028:0010",
                "0010:0010 (Patient's Name) = Doe^John" }, set.ToStringArray(true));
        }
    }
}

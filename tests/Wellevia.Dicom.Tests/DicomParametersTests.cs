/*
 * Tests the Wellevia.Dicom parameter classes, each of which reads and writes its own values
 * straight inside a DicomDataSet. They cover UID creation, the private tag blocks that reserve a
 * creator slot in an odd group, and round trips of the transform, window and annotation settings
 * through a save and reload. The last test plants a serialized object of a type that is not an
 * AnnObject where annotations are expected, and checks that it is refused before it is ever built.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Leadtools.Annotations;
using Leadtools.Dicom;
using Xunit;

namespace Wellevia.Dicom.Tests {
    /// <summary>
    /// This serializable AnnObject subclass carries a text value so that annotation storage can be
    /// checked after a round trip.
    /// </summary>
    [Serializable]
    public class TestAnnObject : AnnObject {
        public string Text;
    }

    /// <summary>
    /// This type is not an AnnObject. Its OnDeserialized hook sets Read, which shows whether
    /// deserialization ever ran.
    /// </summary>
    [Serializable]
    public class TestNote {
        /// <summary>
        /// The flag is static and never reset, so it stays false only if nothing in the test run
        /// deserializes a TestNote.
        /// </summary>
        public static bool Read;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) {
            Read = true;
        }
    }

    public class DicomParametersTests {
        [Fact]
        public void CreateUidIsRootedUniqueAndAtMost64Characters() {
            string uid1 = DicomUidService.CreateUid(), uid2 = DicomUidService.CreateUid();
            Assert.StartsWith(DicomUidService.Root, uid1);
            Assert.NotEqual(uid1, uid2);
            // An over-long argument is cut so that the result is exactly 64 characters.
            Assert.Equal(64, DicomUidService.CreateUid(new string('9', 80)).Length);
        }

        [Fact]
        public void PrivateTagBlockWritesItsCreatorOnFirstCreate() {
            DicomDataSet set = new DicomDataSet();
            DicomPrivateTagBlock block = new DicomPrivateTagBlock(set, 0x0029, "FIRST");
            // Creating the block writes nothing, so neither the element nor the creator at
            // 0029:0010 exists yet.
            Assert.Null(block.FindElement(0));
            Assert.Null(set.FindFirstElement(0x00290010L));

            DicomElement element = block.CreateElement(2, DicomVRType.US);
            // The first creator takes slot 0x10, and element 2 becomes 0x0029 << 16 | 0x10 << 8 |
            // 0x02 = 0x00291002.
            Assert.Equal(0x00291002L, element.UserTag);
            Assert.Equal("FIRST", set.GetStringValue(set.FindFirstElement(0x00290010L)));

            DicomDataSet loaded = TestData.SaveAndLoad(set);
            // After a reload, the block finds its slot by the creator text "FIRST", so it maps to
            // the same tags.
            Assert.Equal(0x00291002L, new DicomPrivateTagBlock(loaded, 0x0029, "FIRST").FindElement(2).UserTag);
            // A second creator takes the next slot, 0x11, so its element 0 is 0x00291100, with the
            // creator stored at 0029:0011.
            Assert.Equal(0x00291100L, new DicomPrivateTagBlock(loaded, 0x0029, "SECOND").CreateElement(0, DicomVRType.US).UserTag);
            Assert.Equal("SECOND", loaded.GetStringValue(loaded.FindFirstElement(0x00290011L)));
        }

        [Theory]
        [InlineData(0x0028)]
        [InlineData(0x0005)]
        public void PrivateTagBlockRejectsEvenAndForbiddenGroups(int group) {
            Assert.Throws<ArgumentException>(() => new DicomPrivateTagBlock(new DicomDataSet(), group, "ID"));
        }

        [Fact]
        public void ParametersSurviveSaveAndLoad() {
            DicomDataSet set = new DicomDataSet();
            set.Initialize(DicomClassType.DXImageForPresentation);
            // Only set is saved, so these property setters must write into the data set as they
            // are assigned.
            DicomTransformParameters transform = new DicomTransformParameters(set) {
                IsVerticalFlipping = true, Rotation = 270, Scale = 1.5, OffsetX = -2.25, OffsetY = 3
            };
            DicomLutParameters lut = new DicomLutParameters(set) {
                WindowCenter = 1000, WindowWidth = 2000, Shape = "SIGMOID", ShapeFactor = 3,
                Inversion = true, PaintBrightness = 10, PaintContrast = 20
            };
            DicomAnnParameters ann = new DicomAnnParameters(set) { IsKeyFrame = true };
            ann.SetAnnObjects(new AnnObject[] { new TestAnnObject { Text = "crack" } });

            DicomDataSet loaded = TestData.SaveAndLoad(set);
            transform = new DicomTransformParameters(loaded);
            // The boxed values are compared with their types, so OffsetY set from 3 must come back
            // as the double 3.0.
            Assert.Equal(new object[] { true, 270, 1.5, -2.25, 3.0 },
                new object[] { transform.IsVerticalFlipping, transform.Rotation, transform.Scale, transform.OffsetX, transform.OffsetY });
            lut = new DicomLutParameters(loaded);
            Assert.Equal(new object[] { 1000, 2000, "SIGMOID", 3, true, 10, 20 },
                new object[] { lut.WindowCenter, lut.WindowWidth, lut.Shape, lut.ShapeFactor, lut.Inversion, lut.PaintBrightness, lut.PaintContrast });
            ann = new DicomAnnParameters(loaded);
            Assert.True(ann.IsKeyFrame);
            Assert.Equal("crack", ((TestAnnObject)ann.GetAnnObjects()[0]).Text);

            // An empty array removes the container, and afterwards GetAnnObjects returns null
            // rather than an empty array.
            ann.SetAnnObjects(new AnnObject[0]);
            Assert.False(ann.HasAnnContainer);
            Assert.Null(ann.GetAnnObjects());
        }

        [Fact]
        public void AnnObjectsOfOtherTypesAreNotRead() {
            DicomDataSet set = new DicomDataSet();
            using (MemoryStream stream = new MemoryStream()) {
                new BinaryFormatter().Serialize(stream, new TestNote());
                // The group and creator text are those the test expects DicomAnnParameters to read
                // from.
                DicomPrivateTagBlock block = new DicomPrivateTagBlock(set, 0x2d, "WELLEVIA_ANN_PARAMETERS");
                set.SetBinaryValue(block.CreateElement(0, DicomVRType.OB), stream.ToArray());
            }
            Assert.Null(new DicomAnnParameters(set).GetAnnObjects());
            // Read staying false shows the type was refused before any object was built, not
            // dropped afterwards.
            Assert.False(TestNote.Read);
        }
    }
}

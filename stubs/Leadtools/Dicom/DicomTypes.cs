// Stand-in for the commercial DICOM SDK's enumerations and constants, written from the members
// that Wellevia.Dicom, NdtView and this stand-in use.
using System;

namespace Leadtools.Dicom {
    /// <summary>
    /// Value representations; the member name is the two letters written in explicit VR files.
    /// </summary>
    public enum DicomVRType {
        AE = 1, AS, AT, CS, DA, DS, DT, FD, FL, IS, LO, LT, OB, OD, OF, OL, OV, OW,
        PN, SH, SL, SQ, SS, ST, SV, TM, UC, UI, UL, UN, UR, US, UT, UV
    }

    [Flags]
    public enum DicomDataSetFlags {
        None = 0,
        ExplicitVR = 1,
        ImplicitVR = 2,
        LittleEndian = 4,
        BigEndian = 8
    }

    public enum DicomDataSetLoadFlags {
        None = 0
    }

    [Flags]
    public enum DicomDataSetSaveFlags {
        MetaHeaderPresent = 1,
        ExplicitVR = 2
    }

    public enum DicomDataSetInitializeType {
        ExplicitVRLittleEndian
    }

    public enum DicomClassType {
        /// <summary>
        /// This stub defines only one class, while the library's DicomClassType has many members.
        /// </summary>
        DXImageForPresentation
    }

    public enum DicomCharacterSetType {
        Default
    }

    public enum DicomRangeType {
        None,
        Lower,
        Upper,
        Both
    }

    public static class DicomUidType {
        public const string ImplicitVRLittleEndian = "1.2.840.10008.1.2";
        public const string ExplicitVRLittleEndian = "1.2.840.10008.1.2.1";
        public const string ExplicitVRBigEndian = "1.2.840.10008.1.2.2";
    }

    /// <summary>
    /// Tags valued by their number, group in the high 16 bits.
    /// </summary>
    public enum DicomTagType : uint {
        FileMetaInformationGroupLength = 0x00020000,
        FileMetaInformationVersion = 0x00020001,
        MediaStorageSOPClassUID = 0x00020002,
        MediaStorageSOPInstanceUID = 0x00020003,
        TransferSyntaxUID = 0x00020010,
        ImplementationClassUID = 0x00020012,
        SpecificCharacterSet = 0x00080005,
        ImageType = 0x00080008,
        SOPClassUID = 0x00080016,
        SOPInstanceUID = 0x00080018,
        StudyDate = 0x00080020,
        SeriesDate = 0x00080021,
        ContentDate = 0x00080023,
        StudyTime = 0x00080030,
        SeriesTime = 0x00080031,
        ContentTime = 0x00080033,
        AccessionNumber = 0x00080050,
        Modality = 0x00080060,
        Manufacturer = 0x00080070,
        InstitutionName = 0x00080080,
        ReferringPhysicianName = 0x00080090,
        StudyDescription = 0x00081030,
        SeriesDescription = 0x0008103E,
        ManufacturerModelName = 0x00081090,
        ReferencedImageSequence = 0x00081140,
        ReferencedSOPClassUID = 0x00081150,
        ReferencedSOPInstanceUID = 0x00081155,
        PatientName = 0x00100010,
        PatientID = 0x00100020,
        PatientBirthDate = 0x00100030,
        PatientSex = 0x00100040,
        BodyPartExamined = 0x00180015,
        DeviceSerialNumber = 0x00181000,
        SoftwareVersions = 0x00181020,
        ImagerPixelSpacing = 0x00181164,
        StudyInstanceUID = 0x0020000D,
        SeriesInstanceUID = 0x0020000E,
        StudyID = 0x00200010,
        SeriesNumber = 0x00200011,
        InstanceNumber = 0x00200013,
        SamplesPerPixel = 0x00280002,
        PhotometricInterpretation = 0x00280004,
        PlanarConfiguration = 0x00280006,
        NumberOfFrames = 0x00280008,
        Rows = 0x00280010,
        Columns = 0x00280011,
        PixelSpacing = 0x00280030,
        BitsAllocated = 0x00280100,
        BitsStored = 0x00280101,
        HighBit = 0x00280102,
        PixelRepresentation = 0x00280103,
        WindowCenter = 0x00281050,
        WindowWidth = 0x00281051,
        RescaleIntercept = 0x00281052,
        RescaleSlope = 0x00281053,
        PixelData = 0x7FE00010,
        Item = 0xFFFEE000,
        ItemDelimitationItem = 0xFFFEE00D,
        SequenceDelimitationItem = 0xFFFEE0DD
    }

    /// <summary>
    /// The stand-in keeps no engine state, so there is nothing to start or stop.
    /// </summary>
    public static class DicomEngine {
        /// <summary>
        /// Startup and Shutdown do nothing in this stub. In LEADTOOLS, DicomEngine.Startup must run
        /// before its DICOM classes are used.
        /// </summary>
        public static void Startup() {
        }

        public static void Shutdown() {
        }
    }
}

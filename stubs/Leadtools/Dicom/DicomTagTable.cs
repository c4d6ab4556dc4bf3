// Stand-in for the commercial DICOM SDK's tag dictionary, written from the members that
// Wellevia.Dicom and NdtView call. It holds the tags the project and the stand-in name plus the
// usual patient, study, series, equipment and image pixel tags, not the whole dictionary.
using System.Collections.Generic;

namespace Leadtools.Dicom {
    public class DicomTag {
        internal DicomTag(DicomTagType code, string name, DicomVRType vr) {
            Code = (long)code;
            Name = name;
            VR = vr;
        }

        public long Code { get; private set; }
        public string Name { get; private set; }
        public DicomVRType VR { get; private set; }
    }

    public class DicomTagTable {
        private static DicomTagTable m_Instance = new DicomTagTable();
        private Dictionary<long, DicomTag> m_Tags = new Dictionary<long, DicomTag>();

        private DicomTagTable() {
            Add(DicomTagType.FileMetaInformationGroupLength, "File Meta Information Group Length", DicomVRType.UL);
            Add(DicomTagType.FileMetaInformationVersion, "File Meta Information Version", DicomVRType.OB);
            Add(DicomTagType.MediaStorageSOPClassUID, "Media Storage SOP Class UID", DicomVRType.UI);
            Add(DicomTagType.MediaStorageSOPInstanceUID, "Media Storage SOP Instance UID", DicomVRType.UI);
            Add(DicomTagType.TransferSyntaxUID, "Transfer Syntax UID", DicomVRType.UI);
            Add(DicomTagType.ImplementationClassUID, "Implementation Class UID", DicomVRType.UI);
            Add(DicomTagType.SpecificCharacterSet, "Specific Character Set", DicomVRType.CS);
            Add(DicomTagType.ImageType, "Image Type", DicomVRType.CS);
            Add(DicomTagType.SOPClassUID, "SOP Class UID", DicomVRType.UI);
            Add(DicomTagType.SOPInstanceUID, "SOP Instance UID", DicomVRType.UI);
            Add(DicomTagType.StudyDate, "Study Date", DicomVRType.DA);
            Add(DicomTagType.SeriesDate, "Series Date", DicomVRType.DA);
            Add(DicomTagType.ContentDate, "Content Date", DicomVRType.DA);
            Add(DicomTagType.StudyTime, "Study Time", DicomVRType.TM);
            Add(DicomTagType.SeriesTime, "Series Time", DicomVRType.TM);
            Add(DicomTagType.ContentTime, "Content Time", DicomVRType.TM);
            Add(DicomTagType.AccessionNumber, "Accession Number", DicomVRType.SH);
            Add(DicomTagType.Modality, "Modality", DicomVRType.CS);
            Add(DicomTagType.Manufacturer, "Manufacturer", DicomVRType.LO);
            Add(DicomTagType.InstitutionName, "Institution Name", DicomVRType.LO);
            Add(DicomTagType.ReferringPhysicianName, "Referring Physician's Name", DicomVRType.PN);
            Add(DicomTagType.StudyDescription, "Study Description", DicomVRType.LO);
            Add(DicomTagType.SeriesDescription, "Series Description", DicomVRType.LO);
            Add(DicomTagType.ManufacturerModelName, "Manufacturer's Model Name", DicomVRType.LO);
            Add(DicomTagType.ReferencedImageSequence, "Referenced Image Sequence", DicomVRType.SQ);
            Add(DicomTagType.ReferencedSOPClassUID, "Referenced SOP Class UID", DicomVRType.UI);
            Add(DicomTagType.ReferencedSOPInstanceUID, "Referenced SOP Instance UID", DicomVRType.UI);
            Add(DicomTagType.PatientName, "Patient's Name", DicomVRType.PN);
            Add(DicomTagType.PatientID, "Patient ID", DicomVRType.LO);
            Add(DicomTagType.PatientBirthDate, "Patient's Birth Date", DicomVRType.DA);
            Add(DicomTagType.PatientSex, "Patient's Sex", DicomVRType.CS);
            Add(DicomTagType.BodyPartExamined, "Body Part Examined", DicomVRType.CS);
            Add(DicomTagType.DeviceSerialNumber, "Device Serial Number", DicomVRType.LO);
            Add(DicomTagType.SoftwareVersions, "Software Versions", DicomVRType.LO);
            Add(DicomTagType.ImagerPixelSpacing, "Imager Pixel Spacing", DicomVRType.DS);
            Add(DicomTagType.StudyInstanceUID, "Study Instance UID", DicomVRType.UI);
            Add(DicomTagType.SeriesInstanceUID, "Series Instance UID", DicomVRType.UI);
            Add(DicomTagType.StudyID, "Study ID", DicomVRType.SH);
            Add(DicomTagType.SeriesNumber, "Series Number", DicomVRType.IS);
            Add(DicomTagType.InstanceNumber, "Instance Number", DicomVRType.IS);
            Add(DicomTagType.SamplesPerPixel, "Samples per Pixel", DicomVRType.US);
            Add(DicomTagType.PhotometricInterpretation, "Photometric Interpretation", DicomVRType.CS);
            Add(DicomTagType.PlanarConfiguration, "Planar Configuration", DicomVRType.US);
            Add(DicomTagType.NumberOfFrames, "Number of Frames", DicomVRType.IS);
            Add(DicomTagType.Rows, "Rows", DicomVRType.US);
            Add(DicomTagType.Columns, "Columns", DicomVRType.US);
            Add(DicomTagType.PixelSpacing, "Pixel Spacing", DicomVRType.DS);
            Add(DicomTagType.BitsAllocated, "Bits Allocated", DicomVRType.US);
            Add(DicomTagType.BitsStored, "Bits Stored", DicomVRType.US);
            Add(DicomTagType.HighBit, "High Bit", DicomVRType.US);
            Add(DicomTagType.PixelRepresentation, "Pixel Representation", DicomVRType.US);
            Add(DicomTagType.WindowCenter, "Window Center", DicomVRType.DS);
            Add(DicomTagType.WindowWidth, "Window Width", DicomVRType.DS);
            Add(DicomTagType.RescaleIntercept, "Rescale Intercept", DicomVRType.DS);
            Add(DicomTagType.RescaleSlope, "Rescale Slope", DicomVRType.DS);
            Add(DicomTagType.PixelData, "Pixel Data", DicomVRType.OW);
            // Items and delimiters carry no VR.
            Add(DicomTagType.Item, "Item", 0);
            Add(DicomTagType.ItemDelimitationItem, "Item Delimitation Item", 0);
            Add(DicomTagType.SequenceDelimitationItem, "Sequence Delimitation Item", 0);
        }

        private void Add(DicomTagType code, string name, DicomVRType vr) {
            m_Tags.Add((long)code, new DicomTag(code, name, vr));
        }

        public static DicomTagTable Instance {
            get { return m_Instance; }
        }

        /// <summary>
        /// Any standard tag not added above gives null here, even where the full dictionary of the
        /// real library would return its entry.
        /// </summary>
        public DicomTag Find(long code) {
            DicomTag tag;
            return m_Tags.TryGetValue(code, out tag) ? tag : null;
        }
    }
}

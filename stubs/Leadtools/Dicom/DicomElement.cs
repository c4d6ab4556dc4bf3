// Stand-in for the commercial DICOM SDK's DicomElement, written from the members that
// Wellevia.Dicom and NdtView call.
namespace Leadtools.Dicom {
    /// <summary>
    /// A node of the data set tree. Elements of one level form a singly linked list in tag order;
    /// a sequence's children are its items, an item's children its elements.
    /// </summary>
    public class DicomElement {
        internal long m_Code;
        internal byte[] m_Value;
        internal DicomElement m_Parent;
        internal DicomElement m_Next;
        internal DicomElement m_Child;

        internal DicomElement(long code, DicomVRType vr, long userTag) {
            m_Code = code;
            VR = vr;
            UserTag = userTag;
        }

        public DicomTagType Tag {
            get { return (DicomTagType)(uint)m_Code; }
        }

        /// <summary>
        /// The tag number for private elements and for elements inserted by number, else 0.
        /// </summary>
        public long UserTag { get; private set; }

        public DicomVRType VR { get; private set; }

        public long Length {
            get { return (m_Value != null) ? m_Value.Length : 0; }
        }
    }
}

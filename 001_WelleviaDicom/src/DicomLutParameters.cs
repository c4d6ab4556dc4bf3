/*
 * Reads and writes display settings for a DICOM image. Window center, window width and photometric
 * interpretation live in standard tags found or inserted directly on the data set, while a shape
 * name, shape factor, paint brightness and paint contrast live in elements 0, 1, 3 and 4 of a
 * private tag block. Every getter returns null when its element is missing, and every setter
 * rejects null. Private setters write nothing when the block's CreateElement returns null.
 */
using Leadtools.Dicom;

namespace Wellevia.Dicom
{
    public class DicomLutParameters
    {
        private DicomPrivateTagBlock m_TagBlock;

        public DicomLutParameters(DicomDataSet set)
        {
            m_TagBlock = new DicomPrivateTagBlock(set, 0x0029, "WELLEVIA_LUT_PARAMETERS");
        }

        public DicomDataSet DicomDataSet
        {
            get { return m_TagBlock.DicomDataSet; }
        }

        public int? WindowCenter
        {
            get
            {
                // Only the first WindowCenter element is consulted, with its value taken as
                // GetDoubleValue returns it.
                var element = m_TagBlock.DicomDataSet.FindFirstElement(DicomTagType.WindowCenter);
                if (element == null)
                    return null;
                var value = m_TagBlock.DicomDataSet.GetDoubleValue(element);
                // The cast truncates toward zero, so a stored 40.7 reads as 40 and -12.5 as -12.
                return value != null ? (int)value.Value : (int?)null;
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("value");
                // An existing element is reused and overwritten; only when none is found is a new
                // one inserted.
                var element = m_TagBlock.DicomDataSet.FindFirstElement(DicomTagType.WindowCenter) ??
                              m_TagBlock.DicomDataSet.InsertElement(DicomTagType.WindowCenter);
                m_TagBlock.DicomDataSet.SetDoubleValue(element, value.Value);
            }
        }

        public int? WindowWidth
        {
            get
            {
                var element = m_TagBlock.DicomDataSet.FindFirstElement(DicomTagType.WindowWidth);
                if (element == null)
                    return null;
                var value = m_TagBlock.DicomDataSet.GetDoubleValue(element);
                // Same truncation as WindowCenter: a stored width of 399.9 reads as 399.
                return value != null ? (int)value.Value : (int?)null;
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("value");
                var element = m_TagBlock.DicomDataSet.FindFirstElement(DicomTagType.WindowWidth) ??
                              m_TagBlock.DicomDataSet.InsertElement(DicomTagType.WindowWidth);
                m_TagBlock.DicomDataSet.SetDoubleValue(element, value.Value);
            }
        }

        public string Shape
        {
            get
            {
                var element = m_TagBlock.FindElement(0);
                if (element == null)
                    return null;
                return m_TagBlock.DicomDataSet.GetStringValue(element);
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("value");
                // Stored with the CS value representation, DICOM's code string.
                var element = m_TagBlock.CreateElement(0, DicomVRType.CS);
                if (element != null)
                {
                    m_TagBlock.DicomDataSet.SetStringValue(element, value);
                }
            }
        }

        public int? ShapeFactor
        {
            get
            {
                var element = m_TagBlock.FindElement(1);
                short? value = element != null ? m_TagBlock.DicomDataSet.GetShortValue(element) : null;
                return value != null ? (int)value.Value : (int?)null;
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("value");
                var element = m_TagBlock.CreateElement(1, DicomVRType.US);
                if (element != null)
                {
                    // The cast to short keeps values only within -32768 to 32767; 40000, for
                    // example, is stored as -25536 and reads back as that.
                    m_TagBlock.DicomDataSet.SetShortValue(element, (short)value.Value);
                }
            }
        }

        public bool? Inversion
        {
            get
            {
                var element = m_TagBlock.DicomDataSet.FindFirstElement(DicomTagType.PhotometricInterpretation);
                // An exact string comparison: only MONOCHROME1 gives true, while MONOCHROME2 or
                // any other interpretation, such as RGB, gives false.
                return element != null
                    ? m_TagBlock.DicomDataSet.GetStringValue(element) == "MONOCHROME1"
                    : (bool?)null;
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("value");
                var element = m_TagBlock.DicomDataSet.FindFirstElement(DicomTagType.PhotometricInterpretation) ??
                              m_TagBlock.DicomDataSet.InsertElement(DicomTagType.PhotometricInterpretation);
                // Writing false stores MONOCHROME2, overwriting whatever interpretation the image
                // had before.
                m_TagBlock.DicomDataSet.SetStringValue(element, value.Value ? "MONOCHROME1" : "MONOCHROME2");
            }
        }

        public int? PaintBrightness
        {
            get
            {
                // PaintBrightness and PaintContrast follow the ShapeFactor pattern on elements 3
                // and 4, including the short cast when written.
                var element = m_TagBlock.FindElement(3);
                short? value = element != null ? m_TagBlock.DicomDataSet.GetShortValue(element) : null;
                return value != null ? (int)value.Value : (int?)null;
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("value");
                var element = m_TagBlock.CreateElement(3, DicomVRType.US);
                if (element != null)
                {
                    m_TagBlock.DicomDataSet.SetShortValue(element, (short)value.Value);
                }
            }
        }

        public int? PaintContrast
        {
            get
            {
                var element = m_TagBlock.FindElement(4);
                short? value = element != null ? m_TagBlock.DicomDataSet.GetShortValue(element) : null;
                return value != null ? (int)value.Value : (int?)null;
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("value");
                var element = m_TagBlock.CreateElement(4, DicomVRType.US);
                if (element != null)
                {
                    m_TagBlock.DicomDataSet.SetShortValue(element, (short)value.Value);
                }
            }
        }
    }
}

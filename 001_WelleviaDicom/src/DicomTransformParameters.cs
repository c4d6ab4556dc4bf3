/*
 * Stores view transform settings for a DICOM image in a private tag block: a vertical-flip flag
 * and a rotation as US values in elements 0 and 1, and a scale and X and Y offsets as DS values in
 * elements 2 to 4. Getters return null for a missing element, setters reject null, and a setter
 * writes nothing when the block cannot create its element.
 */
using System;
using Leadtools.Dicom;

namespace Wellevia.Dicom
{
    public class DicomTransformParameters
    {
        private DicomPrivateTagBlock m_TagBlock;

        public DicomTransformParameters(DicomDataSet set)
        {
            m_TagBlock = new DicomPrivateTagBlock(set, 0x002b, "WELLEVIA_TRANSFORM_PARAMETERS");
        }

        public DicomDataSet DicomDataSet
        {
            get { return m_TagBlock.DicomDataSet; }
        }

        public bool? IsVerticalFlipping
        {
            get
            {
                var element = m_TagBlock.FindElement(0);
                short? value = element != null ? m_TagBlock.DicomDataSet.GetShortValue(element) : null;
                // Any nonzero stored value reads as true; the setter only ever writes 1 or 0.
                return value.HasValue ? value != 0 : (bool?)null;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                var element = m_TagBlock.CreateElement(0, DicomVRType.US);
                if (element !=null)
                {
                    m_TagBlock.DicomDataSet.SetShortValue(element, (short)(value.Value ? 1 : 0));
                }
            }
        }

        public int? Rotation
        {
            get
            {
                var element = m_TagBlock.FindElement(1);
                short? value = element != null ? m_TagBlock.DicomDataSet.GetShortValue(element) : null;
                // Kept as a short, so a value such as 270 round-trips unchanged, while one beyond
                // 32767 wraps to a negative number when written.
                return value != null ? (int)value.Value : (int?)null;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                var element = m_TagBlock.CreateElement(1, DicomVRType.US);
                if (element != null)
                {
                    m_TagBlock.DicomDataSet.SetShortValue(element, (short)value.Value);
                }
            }
        }

        public double? Scale
        {
            get
            {
                var element = m_TagBlock.FindElement(2);
                if (element == null)
                    return null;
                // The value is returned as GetDoubleValue gives it, with no rounding.
                return m_TagBlock.DicomDataSet.GetDoubleValue(element);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // DS is the DICOM decimal-string representation, so the scale is held as text and
                // parsed back when read.
                var element = m_TagBlock.CreateElement(2, DicomVRType.DS);
                if (element != null)
                {
                    m_TagBlock.DicomDataSet.SetDoubleValue(element, value.Value);
                }
            }
        }

        public double? OffsetX
        {
            get
            {
                var element = m_TagBlock.FindElement(3);
                if (element == null)
                    return null;
                return m_TagBlock.DicomDataSet.GetDoubleValue(element);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // OffsetX and OffsetY use elements 3 and 4 exactly as Scale uses element 2.
                var element = m_TagBlock.CreateElement(3, DicomVRType.DS);
                if (element != null)
                {
                    m_TagBlock.DicomDataSet.SetDoubleValue(element, value.Value);
                }
            }
        }

        public double? OffsetY
        {
            get
            {
                var element = m_TagBlock.FindElement(4);
                if (element == null)
                    return null;
                return m_TagBlock.DicomDataSet.GetDoubleValue(element);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                var element = m_TagBlock.CreateElement(4, DicomVRType.DS);
                if (element != null)
                {
                    m_TagBlock.DicomDataSet.SetDoubleValue(element, value.Value);
                }
            }
        }
    }
}

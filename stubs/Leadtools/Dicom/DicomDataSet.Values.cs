// Stand-in for the commercial DICOM SDK's DicomDataSet, written from the members that
// Wellevia.Dicom and NdtView call: getting and setting element values.
using System;
using System.Globalization;
using System.Text;

namespace Leadtools.Dicom {
    /// <summary>
    /// Text values are backslash-separated and padded to an even length; binary numbers follow one
    /// another in little-endian order. Getters answer null for a null element or one without a
    /// value.
    /// </summary>
    public partial class DicomDataSet {
        // The Default character set, one byte per character.
        private static readonly Encoding m_DefaultEncoding = Encoding.GetEncoding(28591);
        private static readonly DicomVRType[] m_TextVRs = {
            DicomVRType.AE, DicomVRType.AS, DicomVRType.CS, DicomVRType.DA, DicomVRType.DS, DicomVRType.DT,
            DicomVRType.IS, DicomVRType.LO, DicomVRType.LT, DicomVRType.PN, DicomVRType.SH, DicomVRType.ST,
            DicomVRType.TM, DicomVRType.UC, DicomVRType.UI, DicomVRType.UR, DicomVRType.UT
        };

        private static bool IsText(DicomVRType vr) {
            return Array.IndexOf(m_TextVRs, vr) >= 0;
        }

        // Bytes of one binary number, 0 for text and byte-stream VRs.
        private static int GetNumberSize(DicomVRType vr) {
            switch (vr) {
                case DicomVRType.US: case DicomVRType.SS: case DicomVRType.OW: case DicomVRType.AT:
                    return 2;
                case DicomVRType.UL: case DicomVRType.SL: case DicomVRType.FL: case DicomVRType.OF: case DicomVRType.OL:
                    return 4;
                case DicomVRType.FD: case DicomVRType.OD: case DicomVRType.SV: case DicomVRType.UV: case DicomVRType.OV:
                    return 8;
            }
            return 0;
        }

        #region Reading
        /// <summary>
        /// The values as text: split text, formatted numbers, or the bytes in hex for OB and UN.
        /// </summary>
        private string[] GetTexts(DicomElement element) {
            if (element == null || element.Length == 0) return null;
            DicomVRType vr = element.VR;
            if (IsText(vr)) {
                string text = m_DefaultEncoding.GetString(element.m_Value);
                bool single = vr == DicomVRType.LT || vr == DicomVRType.ST || vr == DicomVRType.UT || vr == DicomVRType.UR;
                return Array.ConvertAll(single ? new string[] { text } : text.Split('\\'), t => t.TrimEnd(' ', '\0'));
            }
            if (vr == DicomVRType.AT) {
                // Each value is one tag, group then element.
                double[] halves = GetNumbers(element);
                string[] tags = new string[halves.Length / 2];
                for (int i = 0; i < tags.Length; i++) tags[i] = String.Format("{0:x4}:{1:x4}", (int)halves[2 * i], (int)halves[2 * i + 1]);
                return tags;
            }
            if (GetNumberSize(vr) > 0) {
                return Array.ConvertAll(GetNumbers(element), v => v.ToString(CultureInfo.InvariantCulture));
            }
            return new string[] { BitConverter.ToString(element.m_Value).Replace('-', '\\') };
        }

        /// <summary>
        /// The values as numbers: binary ones decoded by VR, DS and IS parsed from their text.
        /// </summary>
        private double[] GetNumbers(DicomElement element) {
            if (element == null || element.Length == 0) return null;
            int size = GetNumberSize(element.VR);
            if (size == 0) {
                return IsText(element.VR) ? Array.ConvertAll(GetTexts(element), t => double.Parse(t, CultureInfo.InvariantCulture)) : null;
            }
            byte[] b = element.m_Value;
            double[] values = new double[b.Length / size];
            for (int i = 0; i < values.Length; i++) {
                switch (element.VR) {
                    case DicomVRType.SS: values[i] = BitConverter.ToInt16(b, i * size); break;
                    case DicomVRType.UL: case DicomVRType.OL: values[i] = BitConverter.ToUInt32(b, i * size); break;
                    case DicomVRType.SL: values[i] = BitConverter.ToInt32(b, i * size); break;
                    case DicomVRType.FL: case DicomVRType.OF: values[i] = BitConverter.ToSingle(b, i * size); break;
                    case DicomVRType.FD: case DicomVRType.OD: values[i] = BitConverter.ToDouble(b, i * size); break;
                    case DicomVRType.SV: values[i] = BitConverter.ToInt64(b, i * size); break;
                    case DicomVRType.UV: case DicomVRType.OV: values[i] = BitConverter.ToUInt64(b, i * size); break;
                    default: values[i] = BitConverter.ToUInt16(b, i * size); break;
                }
            }
            return values;
        }

        private static TOut[] Slice<TIn, TOut>(TIn[] values, int index, int count, Converter<TIn, TOut> convert) {
            if (values == null || index >= values.Length) return null;
            TOut[] result = new TOut[Math.Min(count, values.Length - index)];
            for (int i = 0; i < result.Length; i++) {
                result[i] = convert(values[index + i]);
            }
            return result;
        }

        public int GetElementValueCount(DicomElement element) {
            string[] texts = GetTexts(element);
            return (texts != null) ? texts.Length : 0;
        }

        public string GetConvertValue(DicomElement element) {
            string[] texts = GetTexts(element);
            return (texts != null) ? String.Join("\\", texts) : null;
        }

        public string GetStringValue(DicomElement element, int index) {
            string[] value = Slice(GetTexts(element), index, 1, t => t);
            return (value != null) ? value[0] : null;
        }

        public short[] GetShortValue(DicomElement element, int index, int count) {
            return Slice(GetNumbers(element), index, count, v => (short)(long)v);
        }

        public int[] GetIntValue(DicomElement element, int index, int count) {
            return Slice(GetNumbers(element), index, count, v => (int)(long)v);
        }

        public double[] GetDoubleValue(DicomElement element, int index, int count) {
            return Slice(GetNumbers(element), index, count, v => v);
        }

        public byte[] GetBinaryValue(DicomElement element, int length) {
            if (element == null || element.Length == 0) return null;
            byte[] value = new byte[Math.Min(length, element.Length)];
            Array.Copy(element.m_Value, value, value.Length);
            return value;
        }

        public DicomDateValue[] GetDateValue(DicomElement element, int index, int count) {
            return Slice(GetTexts(element), index, count, DicomDateValue.Parse);
        }

        public DicomDateRangeValue GetDateRangeValue(DicomElement element, int index) {
            string value = GetStringValue(element, index);
            return (value != null) ? DicomDateRangeValue.Parse(value) : new DicomDateRangeValue();
        }

        public DicomTimeValue[] GetTimeValue(DicomElement element, int index, int count) {
            return Slice(GetTexts(element), index, count, DicomTimeValue.Parse);
        }
        #endregion

        #region Writing
        // Pads to an even length: text with a space, UI and binary values with a zero byte.
        private static bool SetValue(DicomElement element, byte[] value) {
            if (element == null) return false;
            if (value.Length % 2 != 0) {
                Array.Resize(ref value, value.Length + 1);
                if (IsText(element.VR) && element.VR != DicomVRType.UI) value[value.Length - 1] = (byte)' ';
            }
            element.m_Value = value;
            return true;
        }

        private static bool SetNumbers(DicomElement element, double[] values, int count) {
            if (element == null) return false;
            int size = GetNumberSize(element.VR);
            if (size == 0) {
                string[] texts = new string[count];
                for (int i = 0; i < count; i++) {
                    texts[i] = values[i].ToString(CultureInfo.InvariantCulture);
                    // A DS value holds at most 16 characters.
                    for (int digits = 15; texts[i].Length > 16; digits--) {
                        texts[i] = values[i].ToString("G" + digits, CultureInfo.InvariantCulture);
                    }
                }
                return SetValue(element, m_DefaultEncoding.GetBytes(String.Join("\\", texts)));
            }
            byte[] value = new byte[count * size];
            for (int i = 0; i < count; i++) {
                byte[] b;
                switch (element.VR) {
                    case DicomVRType.FL: case DicomVRType.OF: b = BitConverter.GetBytes((float)values[i]); break;
                    case DicomVRType.FD: case DicomVRType.OD: b = BitConverter.GetBytes(values[i]); break;
                    // Integers keep their low bytes, so -1 written as US reads back as 65535.
                    default: b = BitConverter.GetBytes((long)values[i]); break;
                }
                Array.Copy(b, 0, value, i * size, size);
            }
            return SetValue(element, value);
        }

        public bool SetStringValue(DicomElement element, string value, DicomCharacterSetType characterSet) {
            // characterSet is ignored in this stub, so text is always encoded one byte per
            // character, unlike LEADTOOLS, which encodes with the given character set.
            return SetValue(element, m_DefaultEncoding.GetBytes(value));
        }

        public bool SetStringValue(DicomElement element, string[] value, DicomCharacterSetType characterSet) {
            return SetStringValue(element, String.Join("\\", value), characterSet);
        }

        public bool SetShortValue(DicomElement element, short[] value, int count) {
            return SetNumbers(element, Array.ConvertAll(value, v => (double)v), count);
        }

        public bool SetIntValue(DicomElement element, int[] value, int count) {
            return SetNumbers(element, Array.ConvertAll(value, v => (double)v), count);
        }

        public bool SetDoubleValue(DicomElement element, double[] value, int count) {
            return SetNumbers(element, value, count);
        }

        public bool SetBinaryValue(DicomElement element, byte[] value, int length) {
            byte[] copy = new byte[length];
            Array.Copy(value, copy, length);
            return SetValue(element, copy);
        }

        public bool SetDateValue(DicomElement element, DicomDateValue[] value) {
            return SetStringValue(element, Array.ConvertAll(value, v => v.ToString()), DicomCharacterSetType.Default);
        }

        public bool SetDateRangeValue(DicomElement element, DicomDateRangeValue[] value) {
            return SetStringValue(element, Array.ConvertAll(value, v => v.ToString()), DicomCharacterSetType.Default);
        }

        public bool SetTimeValue(DicomElement element, DicomTimeValue[] value) {
            return SetStringValue(element, Array.ConvertAll(value, v => v.ToString()), DicomCharacterSetType.Default);
        }
        #endregion
    }
}

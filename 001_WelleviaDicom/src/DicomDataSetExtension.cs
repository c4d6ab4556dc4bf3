/*
 * Adds extension methods to the LEADTOOLS DicomDataSet that fix default transfer syntax and save
 * flags, detect DICOM files, find and insert elements by standard or user tag, and read and write
 * typed element values. Readers return the first value as a nullable and give null when it is
 * absent or cannot be converted, while writers wrap a single value in a one-item array. Text
 * values of certain VRs are decoded from raw bytes through GetStringEncoding, which picks an
 * encoding from the Specific Character Set element. GetConvertValue2 builds on that for display,
 * and ToStringArray uses it to render a whole data set as indented lines. Static fields hold a
 * lazily created codec instance and cached encodings that are shared by all calls.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Leadtools;
using Leadtools.Dicom;
using Leadtools.Codecs;

using Wellevia.Utils;

namespace Wellevia.Dicom {
    #region DicomDataSetExtension
    /// <summary>
    /// All members are static extensions, and the only state is the codec and encoding caches,
    /// which are filled on first use and never reassigned afterwards.
    /// </summary>
    public static class DicomDataSetExtension {
        #region DataSet initialization
        /// <summary>
        /// New data sets always get Explicit VR Little Endian, so callers passing only a class type
        /// cannot choose another transfer syntax here.
        /// </summary>
        public static void Initialize(this DicomDataSet set, DicomClassType classType) {
            set.Initialize(classType, DicomDataSetInitializeType.ExplicitVRLittleEndian);
        }

        /// <summary>
        /// Maps the data set's information flags to a transfer syntax UID string. Only three flag
        /// combinations are recognised, and any other mix, such as implicit VR with big endian,
        /// throws ArgumentException.
        /// </summary>
        public static string GetVR(this DicomDataSet set) {
            int flags = (int)set.InformationFlags;
            if ((flags & (int)DicomDataSetFlags.ExplicitVR) != 0 && (flags & (int)DicomDataSetFlags.LittleEndian) != 0) {
                return DicomUidType.ExplicitVRLittleEndian;
            }
            if ((flags & (int)DicomDataSetFlags.ExplicitVR) != 0 && (flags & (int)DicomDataSetFlags.BigEndian) != 0) {
                return DicomUidType.ExplicitVRBigEndian;
            }
            if ((flags & (int)DicomDataSetFlags.ImplicitVR) != 0 && (flags & (int)DicomDataSetFlags.LittleEndian) != 0) {
                return DicomUidType.ImplicitVRLittleEndian;
            }
            throw new ArgumentException("Unknown VR", "set");
        }
        #endregion

        #region DataSet file
        /// <summary>
        /// Merges srcSet into set. Elements of set that srcSet also holds are removed before the
        /// library copy, so for those tags only the versions from srcSet are the ones copied in.
        /// </summary>
        public static void Copy(this DicomDataSet set, DicomDataSet srcSet) {
            // Elements are deleted while walking the same list, so the next element is taken
            // before the current one may be deleted.
            for (DicomElement src = set.GetFirstElement(null, true, true), next; src != null; src = next) {
                next = set.GetNextElement(src, true, true);
                // Looks up the same tag in srcSet, using UserTag instead of Tag when it is
                // non-zero. Despite its name, dst is the element found in srcSet and is only
                // tested for existence.
                DicomElement dst = (src.UserTag == 0) ? srcSet.FindFirstElement(null, src.Tag, true) : srcSet.FindFirstElement(null, (long)src.UserTag, true);
                if (dst != null) {
                    set.DeleteElement(src);
                }
            }
            set.Copy(srcSet, null, null);
        }

        public static DicomDataSet Clone(this DicomDataSet set) {
            DicomDataSet clone = new DicomDataSet();
            clone.Copy(set, null, null);
            return clone;
        }

        private static RasterCodecs m_RasterCodecs;
        /// <summary>
        /// Compared with the four bytes read as a little-endian Int32 right after the 128-byte
        /// preamble of a DICOM Part 10 file.
        /// </summary>
        private static int m_DicomFileId = 0x4D434944;
        /// <summary>
        /// Runs two tests: a fast header check, then a fallback that asks the codec library for the
        /// file format, so files without the preamble and prefix can still be recognised.
        /// </summary>
        public static bool IsDicomFile(string name) {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(name))) {
                // Files of 132 bytes or fewer skip the header check and go straight to the codec
                // fallback.
                if (reader.BaseStream.Length > 132) {
                    reader.BaseStream.Position = 128;
                    if (reader.ReadInt32() == m_DicomFileId) {
                        return true;
                    }
                }
            }
            // The codec instance is created on the first fallback use and kept in a static field
            // for later calls.
            if (m_RasterCodecs == null) {
                m_RasterCodecs = new RasterCodecs();
            }
            try {
                CodecsImageInfo info = m_RasterCodecs.GetInformation(name, false);
                // Matches any codec format whose enum name begins with Dicom. Any exception from
                // GetInformation is swallowed, and the file is then reported as not DICOM.
                if (info.Format.ToString().StartsWith("Dicom")) {
                    return true;
                }
            } catch {
            }
            return false;
        }

        public static void Load(this DicomDataSet set, string name) {
            set.Load(name, DicomDataSetLoadFlags.None);
        }

        /// <summary>
        /// The array is pinned with fixed so its address stays put while the native loader reads
        /// it. With an empty array the pointer is null and the length is zero.
        /// </summary>
        public static unsafe void Load(this DicomDataSet set, byte[] buffer) {
            fixed (byte* pointer = buffer) {
                set.Load(new IntPtr(pointer), (long)buffer.Length, DicomDataSetFlags.None);
            }
        }

        public static void Save(this DicomDataSet set, string name) {
            set.Save(name, DicomDataSetSaveFlags.MetaHeaderPresent | DicomDataSetSaveFlags.ExplicitVR);
        }
        #endregion

        #region Elements
        /// <summary>
        /// These wrappers fix the library's last argument to true, and the overloads without a
        /// start element pass null to search from the beginning of the set.
        /// </summary>
        public static DicomElement FindFirstElement(this DicomDataSet set, DicomTagType tag) {
            return set.FindFirstElement(null, tag, true);
        }

        public static DicomElement FindFirstElement(this DicomDataSet set, long userTag) {
            return set.FindFirstElement(null, userTag, true);
        }

        public static DicomElement FindFirstElement(this DicomDataSet set, DicomElement element, DicomTagType tag) {
            return set.FindFirstElement(element, tag, true);
        }

        public static DicomElement FindFirstElement(this DicomDataSet set, DicomElement element, long userTag) {
            return set.FindFirstElement(element, userTag, true);
        }

        /// <summary>
        /// Collects every element below element whose Tag matches, at any depth, or across the
        /// whole set when element is null. The order is depth-first, with each parent before its
        /// descendants.
        /// </summary>
        public static DicomElement[] FindChildrenElements(this DicomDataSet set, DicomElement element, DicomTagType tag) {
            List<DicomElement> elementList = new List<DicomElement>();
            FindChildrenElements(set, element, tag, elementList);
            return elementList.ToArray();
        }

        public static DicomElement[] FindChildrenElements(this DicomDataSet set, DicomElement element, long userTag) {
            List<DicomElement> elementList = new List<DicomElement>();
            FindChildrenElements(set, element, userTag, elementList);
            return elementList.ToArray();
        }

        /// <summary>
        /// Starts at the first child of element, or at the first element of the set when element is
        /// null, and walks the siblings. Each sibling is tested and then searched itself, so
        /// matches nested inside a match are also collected.
        /// </summary>
        private static void FindChildrenElements(DicomDataSet set, DicomElement element, DicomTagType tag, List<DicomElement> list) {
            for (DicomElement child = (element != null) ? set.GetChildElement(element, true) : set.GetFirstElement(null, true, true);
                child != null; child = set.GetNextElement(child, true, true)) {
                if (child.Tag == tag) {
                    list.Add(child);
                }
                FindChildrenElements(set, child, tag, list);
            }
        }

        /// <summary>
        /// Uses the same walk as the DicomTagType overload but compares UserTag, so elements whose
        /// UserTag is zero never match a non-zero userTag.
        /// </summary>
        private static void FindChildrenElements(DicomDataSet set, DicomElement element, long userTag, List<DicomElement> list) {
            for (DicomElement child = (element != null) ? set.GetChildElement(element, true) : set.GetFirstElement(null, true, true);
                child != null; child = set.GetNextElement(child, true, true)) {
                if (child.UserTag == userTag) {
                    list.Add(child);
                }
                FindChildrenElements(set, child, userTag, list);
            }
        }

        public static DicomElement FindPixelSpacingElement(this DicomDataSet set) {
            return FindPixelSpacingElement(set, null);
        }

        /// <summary>
        /// Returns the pixel spacing element, or the imager pixel spacing element when the first is
        /// absent, or null when neither exists.
        /// </summary>
        public static DicomElement FindPixelSpacingElement(this DicomDataSet set, DicomElement element) {
            // (0028,0030) DS (<row_spacing><col_spacing>)
            DicomElement e = set.FindFirstElement(element, DicomTagType.PixelSpacing);
            // (0018,1164) DS imager pixel spacing
            // http://dicom.nema.org/medical/dicom/Current/Output/chtml/part03/sect_C.7.6.2.html
            if (e == null) {
                e = set.FindFirstElement(element, DicomTagType.ImagerPixelSpacing);
            }
            return e;
        }

        /// <summary>
        /// Top-level inserts pass a null parent and a child flag of false. Every insert overload
        /// here passes false and 0 as its last two arguments.
        /// </summary>
        public static DicomElement InsertElement(this DicomDataSet set, DicomTagType tag) {
            return set.InsertElement(null, false, tag, false, 0);
        }

        public static DicomElement InsertElement(this DicomDataSet set, DicomTagType tag, DicomVRType vr) {
            return set.InsertElement(null, false, tag, vr, false, 0);
        }

        public static DicomElement InsertElement(this DicomDataSet set, long userTag, DicomVRType vr) {
            return set.InsertElement(null, false, userTag, vr, false, 0);
        }

        /// <summary>
        /// Inserts under element by passing it with the child flag set to true; the other arguments
        /// match InsertElement.
        /// </summary>
        public static DicomElement InsertChildElement(this DicomDataSet set, DicomElement element, DicomTagType tag) {
            return set.InsertElement(element, true, tag, false, 0);
        }

        public static DicomElement InsertChildElement(this DicomDataSet set, DicomElement element, DicomTagType tag, DicomVRType vr) {
            return set.InsertElement(element, true, tag, vr, false, 0);
        }

        public static DicomElement InsertChildElement(this DicomDataSet set, DicomElement element, long userTag, DicomVRType vr) {
            return set.InsertElement(element, true, userTag, vr, false, 0);
        }
        #endregion

        #region ElementValue
        /// <summary>
        /// Reads a value for display. DS elements are read as doubles, each formatted with "g", and
        /// several values are joined with a backslash; values 0.5 and 0.25 give 0.5\0.25. Text VRs
        /// with a known encoding are decoded from raw bytes with trailing spaces trimmed, and
        /// everything else uses the library conversion.
        /// </summary>
        public static string GetConvertValue2(this DicomDataSet set, DicomElement element) {
            if (element.VR == DicomVRType.DS) {
                // A single value goes through the nullable reader, which gives null for an element
                // without values.
                int count = set.GetElementValueCount(element);
                if (count == 1) {
                    double? value = set.GetDoubleValue(element);
                    if (value == null) return null;
                    return value.Value.ToString("g");
                }
                // With several values, all of them are read from index 0 in one call.
                double[] values = set.GetDoubleValue(element, 0, count);
                if (values == null) return null;
                return String.Join("\\", Array.ConvertAll(values, v => v.ToString("g")));
            }

            // A null encoding means the element is not a handled text VR, is empty, or carries an
            // unhandled character set; those cases fall through to the library's own conversion.
            Encoding encoding = set.GetStringEncoding(element);
            if (encoding != null) {
                byte[] value = set.GetBinaryValue(element);
                if (value == null) return null;
                return encoding.GetString(value).TrimEnd(' ');
            }

            return set.GetConvertValue(element);
        }

        /// <summary>
        /// Uses the same encoding choice as GetConvertValue2, but the fallback reads only the value
        /// at index 0. Multi-valued text in an unhandled character set therefore returns just its
        /// first value.
        /// </summary>
        public static string GetStringValue(this DicomDataSet set, DicomElement element) {
            Encoding encoding = set.GetStringEncoding(element);
            if (encoding != null) {
                byte[] value = set.GetBinaryValue(element);
                if (value == null) return null;
                return encoding.GetString(value).TrimEnd(' ');
            }
            return set.GetStringValue(element, 0);
        }

        /// <summary>
        /// Cached encodings, each built once on first need; both are created from the same code
        /// page number.
        /// </summary>
        private static Encoding m_DefaultEncoding;
        private static Encoding m_KoreanEncoding;
        /// <summary>
        /// Returns an encoding for raw-byte decoding, or null to let callers use the library
        /// readers. Only the seven listed VRs with non-zero length qualify. With no Specific
        /// Character Set element found, the default code page is used. When that element exists,
        /// only values ending in IR 149 or equal to ISO_IR 192 give an encoding, and any other
        /// value returns null.
        /// </summary>
        private static Encoding GetStringEncoding(this DicomDataSet set, DicomElement element) {
            if (element != null && element.Length > 0) {
                // Takes PN, LO, LT, SH, ST, UN and UT
                switch (element.VR) {
                    case DicomVRType.PN:
                    case DicomVRType.LO:
                    case DicomVRType.LT:
                    case DicomVRType.SH:
                    case DicomVRType.ST:
                    case DicomVRType.UN:
                    case DicomVRType.UT:
                        DicomElement charsetElement = set.FindFirstElement(element, DicomTagType.SpecificCharacterSet);
                        if (charsetElement != null) {
                            string charsetString = set.GetStringValue(charsetElement, 0);
                            if (charsetString != null) {
                                // see PS3.5-2009 Table C.12.1.1.2-1 of the DICOM standad for more information
                                if (charsetString.EndsWith("IR 149")) { //"\\ISO_IR 149"
                                    if (m_KoreanEncoding == null) {
                                        m_KoreanEncoding = Encoding.GetEncoding(949);
                                    }
                                    return m_KoreanEncoding;
                                } else if (charsetString == "ISO_IR 192") {
                                    return Encoding.UTF8;
                                }
                            }
                        } else {
                            if (m_DefaultEncoding == null) {
                                m_DefaultEncoding = Encoding.GetEncoding(949);
                            }
                            return m_DefaultEncoding;
                        }
                        // Reached when a character set element exists but its value is null or
                        // unhandled; the method then returns null.
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the full element length as bytes. A null or empty element gives null without
        /// calling the library.
        /// </summary>
        public static byte[] GetBinaryValue(this DicomDataSet set, DicomElement element) {
            if (element == null || element.Length <= 0) return null;
            return set.GetBinaryValue(element, (int)element.Length);
        }

        /// <summary>
        /// Each single-value reader asks for one value at index 0 and returns null when the library
        /// gives no array or an empty one.
        /// </summary>
        public static int? GetIntValue(this DicomDataSet set, DicomElement element) {
            int[] value = set.GetIntValue(element, 0, 1);
            if (value != null && value.Length > 0) {
                return value[0];
            }
            return null;
        }

        public static short? GetShortValue(this DicomDataSet set, DicomElement element) {
            short[] value = set.GetShortValue(element, 0, 1);
            if (value != null && value.Length > 0) {
                return value[0];
            }
            return null;
        }

        public static double? GetDoubleValue(this DicomDataSet set, DicomElement element) {
            double[] value = set.GetDoubleValue(element, 0, 1);
            if (value != null && value.Length > 0) {
                return value[0];
            }
            return null;
        }

        /// <summary>
        /// An empty date gives null, and a date that the conversion to DateTime rejects, such as an
        /// invalid day, is caught and also gives null.
        /// </summary>
        public static DateTime? GetDateValue(this DicomDataSet set, DicomElement element) {
            DicomDateValue[] value = set.GetDateValue(element, 0, 1);
            if (value != null && value.Length > 0 && !value[0].IsEmpty) {
                try {
                    return value[0].ToDateTime();
                } catch {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when a non-empty range was read. For Both it sets start and end, for Lower
        /// only start, and for Upper it sets the single date as end; for None one date becomes both
        /// start and end. Outputs are set to null first. If a conversion throws partway, false is
        /// returned, and an output assigned before the throw keeps its value.
        /// </summary>
        public static bool GetDateRangeValue(this DicomDataSet set, DicomElement element, out DateTime? startDate, out DateTime? endDate) {
            startDate = null;
            endDate = null;
            if (element != null && element.Length > 0) {
                try {
                    DicomDateRangeValue value = set.GetDateRangeValue(element, 0);
                    if (!value.IsEmpty) {
                        switch (value.Type) {
                            case DicomRangeType.Both :
                                startDate = value.Date1.ToDateTime();
                                endDate = value.Date2.ToDateTime();
                                break;
                            case DicomRangeType.Lower:
                                startDate = value.Date1.ToDateTime();
                                break;
                            case DicomRangeType.Upper:
                                endDate = value.Date1.ToDateTime();
                                break;
                            case DicomRangeType.None:
                                startDate = value.Date1.ToDateTime();
                                endDate = value.Date1.ToDateTime();
                                break;
                        }
                        return true;
                    }
                } catch {
                } 
            }
            return false;

        }

        /// <summary>
        /// Only the time-of-day part is kept; the date part of the converted DateTime is dropped.
        /// </summary>
        public static TimeSpan? GetTimeValue(this DicomDataSet set, DicomElement element) {
            DicomTimeValue[] value = set.GetTimeValue(element, 0, 1);
            if (value != null && value.Length > 0 && !value[0].IsEmpty) {
                return value[0].ToDateTime().TimeOfDay;
            }
            return null;
        }
        #endregion

        #region ElementValue
        /// <summary>
        /// The string writers pass the library's Default character set.
        /// </summary>
        public static bool SetStringValue(this DicomDataSet set, DicomElement element, string value) {
            return set.SetStringValue(element, value, DicomCharacterSetType.Default);
        }

        public static bool SetStringValue(this DicomDataSet set, DicomElement element, string[] value) {
            return set.SetStringValue(element, value, DicomCharacterSetType.Default);
        }

        /// <summary>
        /// Requires a non-null array, since value.Length is read to give the byte count.
        /// </summary>
        public static bool SetBinaryValue(this DicomDataSet set, DicomElement element, byte[] value) {
            return set.SetBinaryValue(element, value, value.Length);
        }

        /// <summary>
        /// Each scalar writer wraps the value in a one-element array with a count of 1, so exactly
        /// one value is written.
        /// </summary>
        public static bool SetIntValue(this DicomDataSet set, DicomElement element, int value) {
            return set.SetIntValue(element, new int[] { value }, 1);
        }

        public static bool SetShortValue(this DicomDataSet set, DicomElement element, short value) {
            return set.SetShortValue(element, new short[] { value }, 1);
        }

        public static bool SetDoubleValue(this DicomDataSet set, DicomElement element, double value) {
            return set.SetDoubleValue(element, new double[] { value }, 1);
        }

        public static bool SetDateValue(this DicomDataSet set, DicomElement element, DateTime value) {
            return set.SetDateValue(element, new DicomDateValue[] { new DicomDateValue(value) });
        }

        /// <summary>
        /// Builds a range from nullable bounds and mirrors GetDateRangeValue. Equal dates give type
        /// None with one date, two different dates give Both, only a start gives Lower, and only an
        /// end gives Upper. At least one bound must be non-null, because the last branch reads
        /// endDate.Value, which throws InvalidOperationException when it is null.
        /// </summary>
        public static bool SetDateRangeValue(this DicomDataSet set, DicomElement element, DateTime? startDate, DateTime? endDate) {
            DicomDateRangeValue dicomRangeDate;
            if (startDate != null && endDate != null) {
                if (startDate == endDate) {
                    dicomRangeDate = new DicomDateRangeValue(DicomRangeType.None, new DicomDateValue(startDate.Value), DicomDateValue.Empty);
                } else {
                    dicomRangeDate = new DicomDateRangeValue(DicomRangeType.Both, new DicomDateValue(startDate.Value), new DicomDateValue(endDate.Value));
                }
            } else if (startDate != null) {
                dicomRangeDate = new DicomDateRangeValue(DicomRangeType.Lower, new DicomDateValue(startDate.Value), DicomDateValue.Empty);
            } else {
                dicomRangeDate = new DicomDateRangeValue(DicomRangeType.Upper, new DicomDateValue(endDate.Value), DicomDateValue.Empty);
            }

            return set.SetDateRangeValue(element, new DicomDateRangeValue[] { dicomRangeDate });
        }

        public static bool SetTimeValue(this DicomDataSet set, DicomElement element, TimeSpan value) {
            // The TimeSpan becomes a DateTime by adding it to today's date, and that combined
            // value is what the library receives.
            return set.SetTimeValue(element, new DicomTimeValue[] { new DicomTimeValue(DateTime.Today + value) });
        }

        /// <summary>
        /// Dispatches on the runtime type to the typed writers. A DateTime?[] must hold exactly two
        /// items, start then end. Any other length, a null value or an unlisted type such as long
        /// throws ArgumentException.
        /// </summary>
        public static bool SetValue(this DicomDataSet set, DicomElement element, object value) {
            if (value is string) {
                return set.SetStringValue(element, (string)value);
            } else if (value is byte[]) {
                return set.SetBinaryValue(element, (byte[])value);
            } else if (value is int) {
                return set.SetIntValue(element, (int)value);
            } else if (value is short) {
                return set.SetShortValue(element, (short)value);
            } else if (value is double) {
                return set.SetDoubleValue(element, (double)value);
            } else if (value is DateTime) {
                return set.SetDateValue(element, (DateTime)value);
            } else if (value is DateTime?[]) {
                DateTime?[] period = (DateTime?[])value;
                if (period.Length == 2) {
                    return set.SetDateRangeValue(element, period[0], period[1]);
                }
            } else if (value is TimeSpan) {
                return set.SetTimeValue(element, (TimeSpan)value);
            }
            throw new ArgumentException("Unknown type", "value");
        }
        #endregion

        #region ToString
        /// <summary>
        /// These overloads default to the whole set (a null element) and no sequence expansion.
        /// </summary>
        public static string[] ToStringArray(this DicomDataSet set) {
            return set.ToStringArray(null);
        }

        public static string[] ToStringArray(this DicomDataSet set, DicomElement element) {
            return set.ToStringArray(element, false);
        }

        public static string[] ToStringArray(this DicomDataSet set, bool expandSequences) {
            return set.ToStringArray(null, expandSequences);
        }

        public static string[] ToStringArray(this DicomDataSet set, DicomElement element, bool expandSequences) {
            return ToStringArray(set, element, expandSequences, 0);
        }

        /// <summary>
        /// Produces one line per element at this level, formatted as group:element (name) = value
        /// and prefixed with one space per level. Pixel data is skipped, sequences show [Sequence],
        /// and long values show only their length.
        /// </summary>
        private static string[] ToStringArray(DicomDataSet set, DicomElement element, bool expandSequences, int level) {
            List<string> list = new List<string>();
            for (DicomElement e = set.GetFirstElement(element, true, true); e != null; e = set.GetNextElement(e, true, true)) {
                // A non-zero UserTag is preferred, so both the printed tag and the name lookup use
                // it.
                long tag = (e.UserTag != 0) ? e.UserTag : (long)e.Tag;
                DicomTag dicomTag = DicomTagTable.Instance.Find(tag);
                // Pixel data is skipped only when the tag table knows the tag; an unknown tag is
                // always listed.
                if (dicomTag != null && dicomTag.Code == (long)DicomTagType.PixelData) continue;

                // The low 16 bits are the element number and the next 16 the group, each printed
                // as four hex digits; a tag of 0x00280030 gives 0028:0030.
                long element16 = (tag) & 0xFFFF;
                long group16 = (tag >> 16) & 0xFFFF;
                string groupElement16 = String.Format("{0:x4}:{1:x4}", group16, element16);

                string tagName = (dicomTag != null) ? " (" + dicomTag.Name + ")" : null;

                // Length is counted in bytes, so a 149-byte value is shown in full, while a
                // 150-byte one shows "... (150 bytes)".
                string tagValue = (e.VR == DicomVRType.SQ) ? "[Sequence]" :
                    (e.Length < 150) ? set.GetConvertValue2(e) : String.Format("... ({0} bytes)", e.Length);
                string value = String.Format("{0}{1} = {2}", groupElement16, tagName, tagValue);
                if (level > 0) {
                    value = new string(' ', level) + value;
                }
                list.Add(value);

                // Children are listed only for sequences and items, and only when expandSequences
                // is set. The recursion starts at the first child and adds one more space of
                // indent per level.
                if (e.VR == DicomVRType.SQ || e.Tag == DicomTagType.Item) {
                    if (expandSequences) {
                        DicomElement child = set.GetChildElement(e, true);
                        if (child != null) {
                            list.AddRange(ToStringArray(set, child, true, level + 1)); 
                        }
                    }
                }
            }

            return list.ToArray();
        }
        #endregion
    }
    #endregion
}

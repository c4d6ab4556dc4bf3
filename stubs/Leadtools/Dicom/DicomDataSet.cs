// Stand-in for the commercial DICOM SDK's DicomDataSet, written from the members that
// Wellevia.Dicom and NdtView call: the element tree, loading and saving. Values are in
// DicomDataSet.Values.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Leadtools.Dicom {
    /// <summary>
    /// Reads uncompressed DICOM (implicit VR little endian, explicit VR little and big endian),
    /// with or without preamble and meta header, and writes explicit VR little endian. Values are
    /// held in little-endian byte order whatever the file's.
    /// </summary>
    public partial class DicomDataSet : IDisposable {
        private const uint m_Undefined = 0xFFFFFFFF;
        // Written into the meta header of saved files; a UUID-derived UID (PS3.5 B.2).
        private const string m_ImplementationClassUid = "2.25.139412384951607463520912739508811643177";
        private static readonly Dictionary<DicomClassType, string> m_ClassUids = new Dictionary<DicomClassType, string> {
            { DicomClassType.DXImageForPresentation, "1.2.840.10008.5.1.4.1.1.1.1" }
        };

        private DicomElement m_First;

        public DicomDataSetFlags InformationFlags { get; private set; }

        /// <summary>
        /// Only DXImageForPresentation is in m_ClassUids, so any other class type throws
        /// KeyNotFoundException here. Only the SOP Class UID is inserted, and type is ignored, with
        /// the flags always set to explicit VR little endian. LEADTOOLS, by contrast, fills in the
        /// elements of the class's modules and takes the encoding from type.
        /// </summary>
        public void Initialize(DicomClassType classType, DicomDataSetInitializeType type) {
            m_First = null;
            InformationFlags = DicomDataSetFlags.ExplicitVR | DicomDataSetFlags.LittleEndian;
            SetStringValue(InsertElement(null, false, DicomTagType.SOPClassUID, false, 0), m_ClassUids[classType], DicomCharacterSetType.Default);
        }

        public void Dispose() {
            m_First = null;
        }

        #region Tree
        private DicomElement GetFirst(DicomElement parent) {
            return (parent != null) ? parent.m_Child : m_First;
        }

        private void SetFirst(DicomElement parent, DicomElement element) {
            if (parent != null) {
                parent.m_Child = element;
            } else {
                m_First = element;
            }
        }

        public DicomElement GetFirstElement(DicomElement element, bool tree, bool head) {
            return GetFirst((element != null) ? element.m_Parent : null);
        }

        public DicomElement GetNextElement(DicomElement element, bool tree, bool head) {
            return element.m_Next;
        }

        public DicomElement GetChildElement(DicomElement element, bool tree) {
            return element.m_Child;
        }

        public DicomElement FindFirstElement(DicomElement element, DicomTagType tag, bool tree) {
            return Find(GetFirstElement(element, true, true), (long)tag, tree);
        }

        public DicomElement FindFirstElement(DicomElement element, long userTag, bool tree) {
            return Find(GetFirstElement(element, true, true), userTag, tree);
        }

        // Pre-order search of a level, and with tree the sequences under it.
        private static DicomElement Find(DicomElement first, long code, bool tree) {
            for (DicomElement e = first; e != null; e = e.m_Next) {
                DicomElement found = (e.m_Code == code) ? e : tree ? Find(e.m_Child, code, true) : null;
                if (found != null) return found;
            }
            return null;
        }

        public DicomElement InsertElement(DicomElement neighbour, bool child, DicomTagType tag, bool sequence, int index) {
            DicomTag entry = DicomTagTable.Instance.Find((long)tag);
            return InsertElement(neighbour, child, tag, (entry != null) ? entry.VR : DicomVRType.UN, sequence, index);
        }

        public DicomElement InsertElement(DicomElement neighbour, bool child, DicomTagType tag, DicomVRType vr, bool sequence, int index) {
            long code = (long)tag;
            return Insert(child ? neighbour : (neighbour != null ? neighbour.m_Parent : null), new DicomElement(code, vr, IsPrivate(code) ? code : 0));
        }

        public DicomElement InsertElement(DicomElement neighbour, bool child, long userTag, DicomVRType vr, bool sequence, int index) {
            return Insert(child ? neighbour : (neighbour != null ? neighbour.m_Parent : null), new DicomElement(userTag, vr, userTag));
        }

        private static bool IsPrivate(long code) {
            return ((code >> 16) & 1) != 0;
        }

        // Places the element after those of its level with the same or a lower tag.
        private DicomElement Insert(DicomElement parent, DicomElement element) {
            DicomElement previous = null;
            for (DicomElement e = GetFirst(parent); e != null && e.m_Code <= element.m_Code; e = e.m_Next) {
                previous = e;
            }
            element.m_Parent = parent;
            element.m_Next = (previous != null) ? previous.m_Next : GetFirst(parent);
            if (previous != null) {
                previous.m_Next = element;
            } else {
                SetFirst(parent, element);
            }
            return element;
        }

        /// <summary>
        /// A deleted element is out of the set and no longer leads to the element that followed it.
        /// </summary>
        public void DeleteElement(DicomElement element) {
            DicomElement first = GetFirst(element.m_Parent);
            if (first == element) {
                SetFirst(element.m_Parent, element.m_Next);
            } else {
                for (DicomElement e = first; e != null; e = e.m_Next) {
                    if (e.m_Next == element) {
                        e.m_Next = element.m_Next;
                        break;
                    }
                }
            }
            element.m_Next = null;
        }

        /// <summary>
        /// Copies the elements under sourceParent (source's root when null), deeply, under parent
        /// (this set's root when null), each in tag order.
        /// </summary>
        public void Copy(DicomDataSet source, DicomElement parent, DicomElement sourceParent) {
            for (DicomElement e = source.GetFirst(sourceParent); e != null; e = e.m_Next) {
                DicomElement copy = Insert(parent, new DicomElement(e.m_Code, e.VR, e.UserTag));
                copy.m_Value = (e.m_Value != null) ? (byte[])e.m_Value.Clone() : null;
                Copy(source, copy, e);
            }
        }
        #endregion

        #region Load
        public void Load(string name, DicomDataSetLoadFlags flags) {
            Load(File.ReadAllBytes(name));
        }

        public void Load(IntPtr buffer, long length, DicomDataSetFlags flags) {
            byte[] data = new byte[length];
            Marshal.Copy(buffer, data, 0, (int)length);
            Load(data);
        }

        private void Load(byte[] data) {
            m_First = null;
            Reader reader = new Reader { Data = data, Explicit = true };
            if (data.Length > 132 && Encoding.ASCII.GetString(data, 128, 4) == "DICM") {
                reader.Position = 132;
            }
            if (reader.Position == 132 || (data.Length > 1 && data[0] == 2 && data[1] == 0)) {
                // The meta header (group 0002) is explicit VR little endian and names the syntax
                // of the rest.
                ReadLevel(reader, null, data.Length, true);
                string syntax = GetStringValue(FindFirstElement(null, DicomTagType.TransferSyntaxUID, true), 0);
                reader.Explicit = syntax != DicomUidType.ImplicitVRLittleEndian;
                reader.BigEndian = syntax == DicomUidType.ExplicitVRBigEndian;
                if (reader.Explicit && !reader.BigEndian && syntax != DicomUidType.ExplicitVRLittleEndian) {
                    throw new NotSupportedException("Transfer syntax " + syntax + " is not supported");
                }
            } else {
                // Without a meta header, a VR after the first tag tells explicit from implicit and
                // the first group's byte order tells big from little endian.
                reader.Explicit = data.Length > 5 && IsVR(data[4], data[5]);
                reader.BigEndian = reader.Explicit && data[0] == 0 && data[1] != 0;
            }
            ReadLevel(reader, null, data.Length, false);
            if (m_First == null) {
                throw new InvalidDataException("Not a DICOM data set");
            }
            InformationFlags = (reader.Explicit ? DicomDataSetFlags.ExplicitVR : DicomDataSetFlags.ImplicitVR) |
                (reader.BigEndian ? DicomDataSetFlags.BigEndian : DicomDataSetFlags.LittleEndian);
        }

        private static bool IsVR(byte c1, byte c2) {
            string vr = Encoding.ASCII.GetString(new byte[] { c1, c2 });
            return Char.IsUpper(vr[0]) && Char.IsUpper(vr[1]) && Enum.IsDefined(typeof(DicomVRType), vr);
        }

        private static bool HasLongLength(DicomVRType vr) {
            switch (vr) {
                case DicomVRType.OB: case DicomVRType.OD: case DicomVRType.OF: case DicomVRType.OL:
                case DicomVRType.OV: case DicomVRType.OW: case DicomVRType.SQ: case DicomVRType.SV:
                case DicomVRType.UC: case DicomVRType.UN: case DicomVRType.UR: case DicomVRType.UT:
                case DicomVRType.UV:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Appends the elements read up to end, or up to a delimiter, to parent's level. Tags must
        /// rise strictly within a level, items aside. With metaOnly it stops at the first group
        /// other than 0002.
        /// </summary>
        private void ReadLevel(Reader reader, DicomElement parent, long end, bool metaOnly) {
            DicomElement last = GetFirst(parent);
            while (last != null && last.m_Next != null) last = last.m_Next;
            while (reader.Position < end) {
                byte[] data = reader.Data;
                if (metaOnly && (data[reader.Position] != 2 || data[reader.Position + 1] != 0)) return;
                long code = (long)reader.ReadUInt16() << 16;
                code |= reader.ReadUInt16();
                DicomVRType vr = 0;
                long length;
                if ((code >> 16) == 0xFFFE) {
                    length = reader.ReadUInt32();
                    if (code != (long)DicomTagType.Item) return;
                } else if (reader.Explicit) {
                    byte[] letters = reader.ReadBytes(2);
                    if (!IsVR(letters[0], letters[1])) throw new InvalidDataException("Not a DICOM data set");
                    vr = (DicomVRType)Enum.Parse(typeof(DicomVRType), Encoding.ASCII.GetString(letters));
                    if (HasLongLength(vr)) reader.ReadUInt16();
                    length = HasLongLength(vr) ? reader.ReadUInt32() : reader.ReadUInt16();
                } else {
                    length = reader.ReadUInt32();
                    DicomTag tag = DicomTagTable.Instance.Find(code);
                    vr = (length == m_Undefined) ? DicomVRType.SQ : (tag != null) ? tag.VR : DicomVRType.UN;
                }
                if (length == m_Undefined && vr != DicomVRType.SQ && code != (long)DicomTagType.Item) {
                    throw new NotSupportedException("Encapsulated values are not supported");
                }
                if (last != null && code <= last.m_Code && code != (long)DicomTagType.Item) throw new InvalidDataException("Not a DICOM data set");

                DicomElement element = new DicomElement(code, vr, IsPrivate(code) ? code : 0) { m_Parent = parent };
                if (last != null) {
                    last.m_Next = element;
                } else {
                    SetFirst(parent, element);
                }
                last = element;
                if (vr == DicomVRType.SQ || code == (long)DicomTagType.Item) {
                    ReadLevel(reader, element, (length == m_Undefined) ? long.MaxValue : reader.Position + length, false);
                } else {
                    element.m_Value = reader.ReadBytes(length);
                    if (reader.BigEndian) Swap(element.m_Value, GetNumberSize(vr));
                }
            }
        }

        private static void Swap(byte[] value, int size) {
            for (int i = 0; size > 1 && i + size <= value.Length; i += size) {
                Array.Reverse(value, i, size);
            }
        }

        private class Reader {
            public byte[] Data;
            public long Position;
            public bool Explicit;
            public bool BigEndian;

            public byte[] ReadBytes(long count) {
                if (count > Data.Length - Position) throw new InvalidDataException("Not a DICOM data set");
                byte[] bytes = new byte[count];
                Array.Copy(Data, Position, bytes, 0, count);
                Position += count;
                return bytes;
            }

            public uint ReadUInt16() {
                byte[] b = ReadBytes(2);
                return BigEndian ? (uint)(b[0] << 8 | b[1]) : (uint)(b[1] << 8 | b[0]);
            }

            public uint ReadUInt32() {
                uint first = ReadUInt16();
                uint second = ReadUInt16();
                return BigEndian ? first << 16 | second : second << 16 | first;
            }
        }
        #endregion

        #region Save
        /// <summary>
        /// Writes explicit VR little endian; with MetaHeaderPresent a preamble and a new meta
        /// header come first and the set's own group 0002 is left out.
        /// </summary>
        public void Save(string name, DicomDataSetSaveFlags flags) {
            // Only MetaHeaderPresent is read from flags. The output is always explicit VR little
            // endian, unlike LEADTOOLS, which honours the VR and byte-order save flags.
            bool meta = (flags & DicomDataSetSaveFlags.MetaHeaderPresent) != 0;
            using (BinaryWriter writer = new BinaryWriter(File.Create(name))) {
                if (meta) {
                    DicomDataSet header = new DicomDataSet();
                    header.SetBinaryValue(header.InsertElement(null, false, DicomTagType.FileMetaInformationVersion, false, 0), new byte[] { 0, 1 }, 2);
                    header.SetMetaUid(DicomTagType.MediaStorageSOPClassUID, GetStringValue(FindFirstElement(null, DicomTagType.SOPClassUID, true), 0));
                    header.SetMetaUid(DicomTagType.MediaStorageSOPInstanceUID, GetStringValue(FindFirstElement(null, DicomTagType.SOPInstanceUID, true), 0));
                    header.SetMetaUid(DicomTagType.TransferSyntaxUID, DicomUidType.ExplicitVRLittleEndian);
                    header.SetMetaUid(DicomTagType.ImplementationClassUID, m_ImplementationClassUid);
                    MemoryStream stream = new MemoryStream();
                    using (BinaryWriter headerWriter = new BinaryWriter(stream)) {
                        for (DicomElement e = header.m_First; e != null; e = e.m_Next) Write(headerWriter, e);
                    }
                    header.SetIntValue(header.InsertElement(null, false, DicomTagType.FileMetaInformationGroupLength, false, 0), new int[] { stream.ToArray().Length }, 1);

                    writer.Write(new byte[128]);
                    writer.Write(Encoding.ASCII.GetBytes("DICM"));
                    for (DicomElement e = header.m_First; e != null; e = e.m_Next) Write(writer, e);
                }
                for (DicomElement e = m_First; e != null; e = e.m_Next) {
                    if (!meta || (e.m_Code >> 16) != 2) Write(writer, e);
                }
            }
        }

        private void SetMetaUid(DicomTagType tag, string uid) {
            SetStringValue(InsertElement(null, false, tag, false, 0), uid ?? "", DicomCharacterSetType.Default);
        }

        // Sequences and items are written with undefined length and closed by delimiters.
        private static void Write(BinaryWriter writer, DicomElement element) {
            bool nested = element.VR == DicomVRType.SQ || element.m_Code == (long)DicomTagType.Item;
            WriteTag(writer, element.m_Code);
            if (element.m_Code != (long)DicomTagType.Item) {
                writer.Write(Encoding.ASCII.GetBytes(element.VR.ToString()));
                if (HasLongLength(element.VR)) writer.Write((ushort)0);
            }
            if (nested || HasLongLength(element.VR)) {
                writer.Write(nested ? m_Undefined : (uint)element.Length);
            } else {
                writer.Write((ushort)element.Length);
            }
            if (nested) {
                for (DicomElement e = element.m_Child; e != null; e = e.m_Next) Write(writer, e);
                WriteTag(writer, (long)((element.VR == DicomVRType.SQ) ? DicomTagType.SequenceDelimitationItem : DicomTagType.ItemDelimitationItem));
                writer.Write(0u);
            } else if (element.m_Value != null) {
                writer.Write(element.m_Value);
            }
        }

        private static void WriteTag(BinaryWriter writer, long code) {
            writer.Write((ushort)(code >> 16));
            writer.Write((ushort)code);
        }
        #endregion
    }
}

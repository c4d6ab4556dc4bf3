/*
 * Provides shared helpers for the Wellevia.Dicom tests: temporary file names, a save-and-reload
 * round trip, and an insert that stores any supported value. DataSetWriter appends tags, VRs,
 * lengths and values to a memory stream in the chosen VR mode and byte order, and returns this
 * from each call so the calls chain. Bytes is read only after the last call.
 */
using System;
using System.IO;
using System.Text;
using Leadtools.Dicom;

namespace Wellevia.Dicom.Tests {
    static class TestData {
        public static string TempFile() {
            // Only a name is made here, and nothing is created until the caller writes to it.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dcm");
        }

        public static DicomDataSet SaveAndLoad(DicomDataSet set) {
            string name = TempFile();
            try {
                set.Save(name);
                DicomDataSet loaded = new DicomDataSet();
                // The file is deleted in the finally block even if Load throws. Because the
                // returned set is used after the file is gone, Load must read everything at once.
                loaded.Load(name);
                return loaded;
            } finally {
                File.Delete(name);
            }
        }

        public static DicomElement Insert(DicomDataSet set, DicomTagType tag, object value) {
            DicomElement element = set.InsertElement(tag);
            // SetValue chooses the setter from the value's runtime type and throws
            // ArgumentException for types it does not handle.
            set.SetValue(element, value);
            return element;
        }
    }

    /// <summary>
    /// Builds data set bytes by hand in any of the three uncompressed syntaxes.
    /// </summary>
    class DataSetWriter {
        private MemoryStream m_Stream = new MemoryStream();
        private bool m_ExplicitVR;
        private bool m_BigEndian;

        public DataSetWriter(bool explicitVR, bool bigEndian) {
            m_ExplicitVR = explicitVR;
            m_BigEndian = bigEndian;
        }

        public byte[] Bytes {
            get { return m_Stream.ToArray(); }
        }

        // Numbers of size bytes each in the file's byte order.
        public byte[] Numbers(int size, params long[] values) {
            byte[] bytes = new byte[size * values.Length];
            for (int n = 0; n < values.Length; n++) {
                // Byte i of each value goes to position i, or to size − 1 − i for big endian, and
                // higher bytes are dropped. For example, Numbers(2, 512) gives 00 02 in little
                // endian and 02 00 in big endian.
                for (int i = 0; i < size; i++) bytes[n * size + (m_BigEndian ? size - 1 - i : i)] = (byte)(values[n] >> (8 * i));
            }
            return bytes;
        }

        public DataSetWriter Raw(byte[] bytes) {
            m_Stream.Write(bytes, 0, bytes.Length);
            return this;
        }

        public DataSetWriter Tag(uint tag, uint length) {
            // Item and delimiter tags never carry a VR, so this writes only the group, the element
            // and a 4-byte length.
            return Raw(Numbers(2, tag >> 16, tag & 0xFFFF)).Raw(Numbers(4, length));
        }

        public DataSetWriter Element(uint tag, string vr, byte[] value, uint? undefinedLength = null) {
            // In explicit VR, OW and SQ get 2 zero bytes after the VR and a 4-byte length. Every
            // other VR here gets a 2-byte length.
            bool longLength = vr == "OW" || vr == "SQ";
            // undefinedLength replaces the real length, as the 0xFFFFFFFF sequence header with an
            // empty value requires.
            uint length = undefinedLength ?? (uint)value.Length;
            Raw(Numbers(2, tag >> 16, tag & 0xFFFF));
            if (m_ExplicitVR) {
                Raw(Encoding.ASCII.GetBytes(vr));
                if (longLength) Raw(new byte[2]);
            }
            return Raw(Numbers((m_ExplicitVR && !longLength) ? 2 : 4, length)).Raw(value);
        }

        public DataSetWriter Text(uint tag, string vr, string value) {
            // No padding is added, so callers must give even-length text themselves, as "1.2.3\0"
            // does.
            return Element(tag, vr, Encoding.ASCII.GetBytes(value));
        }
    }
}

/*
 * Builds DICOM UIDs under a fixed root, from a fresh random value or a given suffix, and caches
 * one implementation class UID derived from the program's file name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Wellevia.Utils;
using Leadtools.Dicom;

namespace Wellevia.Dicom
{
    public static class DicomUidService
    {
        public const string Root = "1.2.724.33963612.";

        private static string m_ImplementationClassUid;

        public static string CreateUid()
        {
            var guid = Guid.NewGuid();
            byte[] bytes = guid.ToByteArray();
            // XOR folds the GUID's 16 bytes into one ulong of at most 20 digits, so root, date and
            // suffix stay within 46 characters.
            ulong suffix = BitConverter.ToUInt64(bytes, 0) ^ BitConverter.ToUInt64(bytes, 8);
            
            return CreateUid(DateTime.Today.ToString("yyyyMMdd") + "." + suffix);
        }

        public static string CreateUid(string suffix)
        {
            // 64 is the DICOM limit on UID length.
            return (Root + suffix).Truncate(64);
        }

        public static string GetImplementationClassUid()
        {
            if (m_ImplementationClassUid == null)
            {
                // Padding and the 8-byte read mean "Viewer" becomes "Viewer  ", and longer names
                // count only their first 8 characters.
                string label = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location).PadRight(8);
                byte[] bytes = Encoding.ASCII.GetBytes(label);
                m_ImplementationClassUid = CreateUid(BitConverter.ToUInt64(bytes, 0).ToString());
            }

            return m_ImplementationClassUid;
        }
    }
}

/*
 * Keeps a set of annotation objects and a key-frame flag in a private tag block of a DICOM data
 * set. Element 0 of the block holds the whole AnnObject array as one OB blob written by a binary
 * formatter, and element 1 holds the flag as a US value. Reading passes every type in the blob
 * through a binder limited to annotation types, and any failure ends in a null result rather than
 * an exception.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Leadtools.Annotations;
using Leadtools.Dicom;

namespace Wellevia.Dicom
{
    public class DicomAnnParameters
    {
        private DicomPrivateTagBlock m_TagBlock;
        private BinaryFormatter m_Formatter = new BinaryFormatter { Binder = new AnnObjectBinder() };

        public DicomAnnParameters(DicomDataSet set)
        {
            m_TagBlock = new DicomPrivateTagBlock(set, 0x2d, "WELLEVIA_ANN_PARAMETERS");
        }

        public DicomDataSet DicomDataSet
        {
            get { return m_TagBlock.DicomDataSet; }
        }

        public bool HasAnnContainer
        {
            get
            {
                // Only checks that element 0 exists; GetAnnObjects can still return null if its
                // bytes do not deserialize.
                var element = m_TagBlock.FindElement(0);
                return element != null;
            }
        }

        public AnnObject[] GetAnnObjects()
        {
            var element = m_TagBlock.FindElement(0);
            if (element != null)
            {
                byte[] data = m_TagBlock.DicomDataSet.GetBinaryValue(element);
                if (data != null)
                {
                    using (var stream = new MemoryStream(data))
                    {
                        // Errors from the binder or from malformed bytes are swallowed, so the
                        // caller gets null, the same as for a missing element.
                        try
                        {
                            // A blob holding anything other than an AnnObject array also yields
                            // null through the as cast.
                            var objects = m_Formatter.Deserialize(stream) as AnnObject[];
                            if (objects != null)
                            {
                                return objects;
                            }
                        }
                        catch { }
                    }
                }
            }
            return null;
        }

        public void SetAnnObjects(AnnObject[] objects)
        {
            // objects must not be null, since its Length is read first. An empty array removes
            // element 0 instead of storing an empty blob, so HasAnnContainer then reports false.
            if (objects.Length > 0)
            {
                using (var stream = new MemoryStream())
                {
                    m_Formatter.Serialize(stream, objects);
                    var data = stream.ToArray();
                    var element = m_TagBlock.CreateElement(0, DicomVRType.OB);
                    // When CreateElement returns null, nothing is written and the call returns
                    // quietly.
                    if (element != null)
                    {
                        m_TagBlock.DicomDataSet.SetBinaryValue(element, data);
                    }
                }
            }
            else
            {
                var element = m_TagBlock.FindElement(0);
                if (element != null)
                {
                    m_TagBlock.DicomDataSet.DeleteElement(element);
                }
            }
        }

        public bool? IsKeyFrame
        {
            get
            {
                var element = m_TagBlock.FindElement(1);
                short? value = element != null ? m_TagBlock.DicomDataSet.GetShortValue(element) : null;
                // Any nonzero stored value reads as true, not only the 1 the setter writes.
                return value.HasValue ? value != 0 : (bool?)null;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                var element = m_TagBlock.CreateElement(1, DicomVRType.US);
                if (element != null)
                {
                    m_TagBlock.DicomDataSet.SetShortValue(element, (short)(value.Value ? 1 : 0));
                }
            }
        }

        /// <summary>
        /// Lets the formatter create only annotation objects, the annotation library's own types
        /// and plain values, so the stored bytes cannot make it create any other type.
        /// </summary>
        private class AnnObjectBinder : SerializationBinder
        {
            /// <summary>
            /// Arrays are unwrapped down to their element type, so AnnObject[] and jagged arrays
            /// are judged by AnnObject; a name that does not resolve gives null and is rejected as
            /// well.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName);
                var element = type;
                while (element != null && element.IsArray)
                {
                    element = element.GetElementType();
                }
                if (element == null || !(typeof(AnnObject).IsAssignableFrom(element) || element.Assembly == typeof(AnnObject).Assembly
                    || element.IsPrimitive || element.IsEnum || element == typeof(string)))
                {
                    throw new SerializationException("Not an annotation type: " + typeName);
                }
                return type;
            }
        }
    }
}

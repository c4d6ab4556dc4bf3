// Stand-in for the commercial imaging SDK's annotation objects, written from Wellevia.Dicom,
// which stores arrays of them with BinaryFormatter.
using System;

namespace Leadtools.Annotations {
    [Serializable]
    public abstract class AnnObject {
    }
}

// Stand-in for the commercial imaging SDK's licensing entry point, written from NdtView's call.
namespace Leadtools {
    public enum RasterSupportType {
        Dicom
    }

    public static class RasterSupport {
        /// <summary>
        /// The stand-in has no locked features, so there is nothing to unlock: the key is not
        /// checked, kept or answered, and callers get nothing that says it was accepted.
        /// </summary>
        public static void Unlock(RasterSupportType type, string key) {
        }
    }
}

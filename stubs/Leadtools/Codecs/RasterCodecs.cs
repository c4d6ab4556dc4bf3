// Stand-in for the commercial imaging SDK's codecs, written from the members that Wellevia.Dicom
// calls. Of the file formats only DICOM is recognised.
using Leadtools.Dicom;

namespace Leadtools.Codecs {
    public enum RasterImageFormat {
        Dicom
    }

    public class CodecsImageInfo {
        public RasterImageFormat Format { get; internal set; }
    }

    public class RasterCodecs {
        /// <summary>
        /// Answers for a file that loads as a DICOM data set, with or without preamble and meta
        /// header; throws for any other file.
        /// </summary>
        public CodecsImageInfo GetInformation(string name, bool totalPages) {
            using (DicomDataSet set = new DicomDataSet()) {
                set.Load(name, DicomDataSetLoadFlags.None);
            }
            return new CodecsImageInfo { Format = RasterImageFormat.Dicom };
        }
    }
}

/*
 * Adds a center/width windowing model to ImageLut. Max is 2 to the power of bitsStored. The Width
 * and Center setters each recompute Low and High from both fields, as Center minus and plus half
 * the width, using integer division. Reset covers the full range with no inversion.
 * FromDicomDataSet uses the stored window values if both are present, otherwise the image's
 * minimum and maximum, and inverts for MONOCHROME1. Clone gives a shallow copy.
 */
using Wellevia.Dicom;
using Leadtools;
using Leadtools.Dicom;
using Wellevia.Imaging;

namespace Wellevia.NdtView
{
    ///<summary>
    ///Wellevia.Imaging.ImageLut 拡張クラス
    ///</summary>
    public class ImageLutEx : ImageLut
    {
        public ImageLutEx(int bitsStored)
        {
            // For example, bitsStored 12 gives 4096.
            this.Max = 1 << bitsStored;
        }

        public int Max { get; private set; }

        private int m_Width;

        /// <summary>
        /// ウィンドウ幅を設定
        /// </summary>
        public int Width
        {
            get
            {
                return m_Width;
            }
            set
            {
                m_Width = value;
                // Integer division drops odd halves: with width 5 and center 100, Low is 98 and
                // High is 102.
                this.Low = m_Center - m_Width / 2;
                this.High = m_Center + m_Width / 2;
            }
        }

        private int m_Center;

        /// <summary>
        /// ウィンドウ中央値
        /// </summary>
        public int Center
        {
            get
            {
                return m_Center;
            }
            set
            {
                m_Center = value;
                this.Low = m_Center - m_Width / 2;
                this.High = m_Center + m_Width / 2;
            }
        }

        /// <summary>
        /// リセット
        /// </summary>
        public void Reset()
        {
            // Width is applied first with the old center, then Center corrects Low and High. With
            // Max 4096 they end at 0 and 4096.
            this.Width = this.Max;
            this.Center = this.Max / 2;
            this.Inversion = false;
        }

        /// <summary>
        /// DICOMデータセットから設定
        /// </summary>
        /// <param name="set"></param>
        /// <param name="image"></param>
        public void FromDicomDataSet(DicomDataSet set, RasterImage image)
        {
            // The cast drops any fraction toward zero, so 40.7 becomes 40.
            int? center = (int?)set.GetDoubleValue(set.FindFirstElement(DicomTagType.WindowCenter));
            int? width = (int?)set.GetDoubleValue(set.FindFirstElement(DicomTagType.WindowWidth));
            if (center != null && width != null)
            {
                this.Width = width.Value;
                this.Center = center.Value;
            }
            else
            {
                // 値が取得できないので、画像から最大値・最小値を取る
                int min = image.MinValue;
                int max = image.MaxValue;
                // Forces a width of at least 2. A flat image with min and max 100 gets max 102,
                // width 2 and center 101.
                if (max - min < 2)
                {
                    max = min + 2;
                }
                this.Width = max - min;
                this.Center = (min + max) / 2;
            }

            // 白黒反転
            this.Inversion = set.GetStringValue(set.FindFirstElement(DicomTagType.PhotometricInterpretation)) == "MONOCHROME1";
        }

        /// <summary>
        /// このインスタンスを複製する
        /// </summary>
        /// <returns></returns>
        public ImageLutEx Clone()
        {
            // Copies every field, including those of ImageLut, field by field.
            return (ImageLutEx)this.MemberwiseClone();
        }
    }
}

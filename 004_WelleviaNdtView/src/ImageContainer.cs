using System;
using System.Linq;
using System.Drawing;
using Wellevia.Dicom;
using Wellevia.Imaging;
using Leadtools;
using Leadtools.Dicom;

namespace Wellevia.NdtView
{
    /// <summary>
    /// 画像格納用クラス
    /// </summary>
    public class ImageContainer : IDisposable
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="set"></param>
        public ImageContainer(DicomDataSet set)
        {
            // 引数の追加分を初期化
            this.DicomDataSet = set;
            // Throws if the dataset has no BitsStored value, because .Value is read without a
            // check; it is read before decoding, so no decoded image is left behind.
            short bitsStored = set.GetShortValue(set.FindFirstElement(DicomTagType.BitsStored)).Value;
            // The modality LUT is applied while decoding, so pixel values and window settings
            // share one scale.
            this.Image = set.GetImage(null, 0, 0, RasterByteOrder.Bgr, DicomGetImageFlags.AutoApplyModalityLut);
            this.Lut = new ImageLutEx(bitsStored);
            // Datasets of 8 bits or fewer get the full-range default window instead of the stored
            // one.
            if (bitsStored > 8)
            {
                this.Lut.FromDicomDataSet(set, this.Image);
            }
            else
            {
                this.Lut.Reset();
            }
            // Kept as a separate copy so Reset can restore the window and inversion after the user
            // changes Lut.
            m_OriginalLut = this.Lut.Clone();
        }

        /// <summary>
        /// 開放処理
        /// </summary>
        public void Dispose()
        {
            // Each member is nulled after disposal so a second Dispose call does nothing.
            if (this.DicomDataSet != null)
            {
                this.DicomDataSet.Dispose();
                this.DicomDataSet = null;
            }
            if (this.Image != null)
            {
                this.Image.Dispose();
                this.Image = null;
            }
        }

        /// <summary>
        /// 表示中のDICOMデータセット
        /// </summary>
        public DicomDataSet DicomDataSet { get; private set; }

        /// <summary>
        /// 表示する画像
        /// </summary>
        public RasterImage Image { get; private set; }

        /// <summary>
        /// 変換情報のバック
        /// </summary>
        private ImageTransform m_Transform;

        /// <summary>
        /// 画像の変換情報
        /// </summary>
        public ImageTransform Transform
        {
            get
            {
                return m_Transform;
            }
            set
            {
                m_Transform = value;
                LimitOffset();
            }
        }

        /// <summary>
        /// 表示位置を画像内に制限する
        /// </summary>
        private void LimitOffset()
        {
            // At scale 1 or below the image fits, so panning is cancelled and the offset is
            // zeroed.
            if (m_Transform.ScaleFactor > 1.0f)
            {
                PointF offset = m_Transform.Offset;
                RectangleF offsetRange = this.OffsetRange;
                offset.X = Math.Max(offset.X, offsetRange.Left);
                offset.X = Math.Min(offset.X, offsetRange.Right);
                offset.Y = Math.Max(offset.Y, offsetRange.Top);
                offset.Y = Math.Min(offset.Y, offsetRange.Bottom);
                m_Transform.Offset = offset;
            }
            else
            {
                m_Transform.Offset = PointF.Empty;
            }
        }

        /// <summary>
        /// 拡大率に応じた画像位置のレンジ
        /// </summary>
        public RectangleF OffsetRange
        {
            get
            {
                // Example: a 1000 px wide image at scale 3 gives sc 2, so X may range from -1000
                // to 1000.
                float sc = m_Transform.ScaleFactor - 1.0f;
                return new RectangleF(
                    -this.Image.Width * sc / 2,
                    -this.Image.Height * sc / 2,
                    this.Image.Width * sc,
                    this.Image.Height * sc);
            }
        }

        public ImageLutEx Lut { get; private set; }
        private ImageLutEx m_OriginalLut;

        /// <summary>
        /// リセット処理
        /// </summary>
        public void Reset()
        {
            this.Transform = ImageTransform.Identity;
            // A fresh clone is handed out so later edits never reach the saved original.
            this.Lut = m_OriginalLut.Clone();
        }
    }
}

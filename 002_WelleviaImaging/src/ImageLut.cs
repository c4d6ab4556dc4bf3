using System;

namespace Wellevia.Imaging {
    /// <summary>
    /// 画像の階調処理要素を提供します。
    /// </summary>
    public class ImageLut {
        #region public プロパティ
        /// <summary>
        /// ローカット値を取得または設定します。
        /// </summary>
        public int Low { get; set; }
        /// <summary>
        /// ハイカット値を取得または設定します。
        /// </summary>
        public int High { get; set; }
        /// <summary>
        /// 階調反転を行うかを示す値を取得または設定します。
        /// </summary>
        public bool Inversion { get; set; }
        #endregion

        #region operator オーバーライドメソッド
        /// <summary>
        /// 2つのオブジェクトが等しいかを判定します。
        /// </summary>
        /// <param name="obj">このインスタンスと比較するオブジェクト</param>
        /// <returns>trueの場合等しい</returns>
        public override bool Equals(object obj) {
            // The cast yields null for a null argument or a non-ImageLut object, so those compare
            // unequal. Derived types still compare by these three values.
            ImageLut other = obj as ImageLut;
            return other != null &&
                this.Low == other.Low &&
                this.High == other.High &&
                this.Inversion == other.Inversion;
        }
        /// <summary>
        /// オブジェクトのハッシュ コードを計算します。
        /// </summary>
        /// <returns>ハッシュ コード</returns>
        public override int GetHashCode() {
            // XOR of the three values: int hashes are the value itself and bool gives 1 or 0. Low
            // 3, High 5, false gives 3^5^0 = 6. Mutating a property changes the hash, so instances
            // used as keys must not change.
            return this.Low.GetHashCode() ^
                this.High.GetHashCode() ^
                this.Inversion.GetHashCode();
        }
        /// <summary>
        /// 等しいか比較します。
        /// </summary>
        /// <param name="op1">比較するオブジェクト1</param>
        /// <param name="op2">比較するオブジェクト2</param>
        /// <returns>trueの場合等しい</returns>
        public static bool operator ==(ImageLut op1, ImageLut op2) {
            // Object.Equals makes two nulls equal and one null unequal before calling Equals. This
            // avoids calling == on the operands here, which would recurse.
            return Object.Equals(op1, op2);
        }
        /// <summary>
        /// 等しくないか比較します。
        /// </summary>
        /// <param name="op1">比較するオブジェクト1</param>
        /// <param name="op2">比較するオブジェクト2</param>
        /// <returns>trueの場合等しくない</returns>
        public static bool operator !=(ImageLut op1, ImageLut op2) {
            return !Object.Equals(op1, op2);
        }
        #endregion
    }
}

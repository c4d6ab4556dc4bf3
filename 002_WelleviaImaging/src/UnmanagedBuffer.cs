/*
 * Holds a fixed-size block of unmanaged memory from Marshal.AllocHGlobal and releases it with
 * Marshal.FreeHGlobal through Dispose or the finalizer, whichever comes first. Subclasses may use
 * the protected parameterless constructor and call Initialize later; until then Pointer is
 * IntPtr.Zero and disposal does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Wellevia.Imaging {
    /// <summary>
    /// 非管理領域上に確保した一定のバイト数のバッファを保持します。
    /// </summary>
    unsafe class UnmanagedBuffer : IDisposable {
        #region public メソッド
        /// <summary>
        /// 確保するメモリのバイト数を引数と同じとして
        /// UnmanagedBufferクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="length">確保するバイト数</param>
        public UnmanagedBuffer(int length) {
            this.Initialize(length);
        }
        #endregion

        #region protected メソッド
        /// <summary>
        /// UnmanagedBufferクラスの新しいインスタンスを初期化します。
        /// </summary>
        protected UnmanagedBuffer() {
        }
        /// <summary>
        /// 確保するメモリのバイト数を引数化して初期化を行います。
        /// </summary>
        /// <param name="length">確保するバイト数</param>
        protected void Initialize(int length) {
            // If AllocHGlobal throws, neither Pointer nor Length is assigned.
            this.Pointer = Marshal.AllocHGlobal(length);
            this.Length = length;
        }
        #endregion

        #region ~ メソッド
        /// <summary>
        /// デストラクタ
        /// </summary>
        ~UnmanagedBuffer() {
            // False marks the finalizer path; since only unmanaged memory is held, it frees the
            // buffer the same way.
            this.Dispose(false);
        }
        #endregion

        #region IDisposable メンバ
        /// <summary>
        /// このインスタンスを開放します。
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            // After the memory is freed here, finalization is suppressed so Dispose(false) does
            // not run again.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// このインスタンスを開放します。
        /// </summary>
        /// <param name="disposing">Disposeメソッドから呼び出された場合true</param>
        protected virtual void Dispose(bool disposing) {
            if (this.Pointer != IntPtr.Zero) {
                // バッファを開放
                Marshal.FreeHGlobal(this.Pointer);
                // Resetting to IntPtr.Zero makes repeated Dispose calls no-ops; Length keeps its
                // old value.
                this.Pointer = IntPtr.Zero;
            }
        }
        #endregion

        #region public プロパティ
        /// <summary>
        /// バッファのポインターを取得します。
        /// </summary>
        public IntPtr Pointer { get; private set; }
        /// <summary>
        /// バッファのサイズを取得します。
        /// </summary>
        public int Length { get; private set; }
        #endregion
    }
}

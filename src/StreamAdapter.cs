using System;
using System.IO;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Atalasoft.Imaging.Codec.Pdf
{ 
    internal unsafe partial class StreamAdapter :IDisposable
    {
        private Stream _stream;
        private int _objectID;
        private bool _disposed;

        private void* _pdf;
        private static Hashtable _IOCBTable = new Hashtable();

        private static Int32 _IOCBId = 0;
        
        private delegate int GetBlockCallback(void* param, nuint position, byte* buffer, nuint size);

        /// <summary>
        /// The engine's block reader. The delegate is kept in a static field so that the native
        /// pointer made from it stays valid.
        /// </summary>
        private static readonly GetBlockCallback s_getBlock =
            (param, position, buffer, size) => Module.ReadStream(param, (uint)position, buffer, (uint)size);
        private static readonly IntPtr GetBlock = Marshal.GetFunctionPointerForDelegate(s_getBlock);

        [DllImport("pdfium", EntryPoint = "FPDF_CloseDocument")]
        private static extern void FPDF_ClosePDFSrcDocument(void* pdf);

        /// <summary>
        /// Copies numBytes bytes from the given position of the registered adapter's stream into
        /// the buffer. Returns 1 when all of them were read, else 0.
        /// </summary>
        internal static int Read(IntPtr objectId, int position, IntPtr buffer, int numBytes)
        {
            StreamAdapter adapter = (StreamAdapter)_IOCBTable[objectId.ToInt32()];
            if (adapter == null)
                return 0;
            byte[] data = new byte[numBytes];
            int total = 0, count;
            adapter._stream.Position = position;
            while (total < numBytes && (count = adapter._stream.Read(data, total, numBytes - total)) > 0)
                total += count;
            Marshal.Copy(data, 0, buffer, total);
            return total == numBytes ? 1 : 0;
        }

        private int AddRealCallbacks() {
            lock (_IOCBTable) {
                _IOCBTable[++_IOCBId] = this;
                return _IOCBId;
            }
        }

        private static void RemoveRealCallback(int objectID) {
            lock (_IOCBTable) {
                _IOCBTable.Remove(objectID);
            }
        }

        /// <summary>
        /// Registers this adapter's callbacks, then fills the native file-access record. It
        /// receives the stream length, the block reader and the registration id, which comes back
        /// as the callback parameter so the reader can find this adapter.
        /// </summary>
        public StreamAdapter(Stream stream, FPDF_FILEACCESS* streamInfo) {
            _stream = stream;
            _disposed = false;
            _pdf = null;

            _objectID = AddRealCallbacks();

            // The length is cast to uint, so the stream is described to the library by a 32-bit
            // size.
            streamInfo->m_FileLen = (uint)stream.Length;
            streamInfo->m_GetBlock = GetBlock;
            streamInfo->m_Param = (void*)_objectID; 
        }

        /// <summary>
        /// The body runs once. Afterwards _disposed stops a second call from removing the callback
        /// or closing the document again.
        /// </summary>
        private void Dispose( bool disposing) {
            if (!_disposed) {
                RemoveRealCallback(_objectID);
                // Only a document handed over through SetPdf is closed here, and the pointer is
                // cleared so it cannot be closed twice.
                if (_pdf != null) {
                    lock (FoxitMonitor.Get())
                        FPDF_ClosePDFSrcDocument(_pdf);
                    _pdf = null;
                }
                
                _disposed = true;
            }
        
        }

        public virtual void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        public void* GetPdf() {
            return _pdf;
        }


        public void SetPdf(void* pdf) {
            this._pdf = pdf;
        }

        public Stream OriginalStream {
            get {
                return _stream; 
            }
        }
    }

}

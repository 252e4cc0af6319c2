using System;
using System.Collections;
using System.IO;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Atalasoft;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec.Pdf;

namespace Atalasoft.Imaging.Codec.Pdf
{
    /// <summary>
    /// A collection of Page objects that make up a PDF document.  Theoretically
    /// this could be any number of Page objects Although the Atalasoft dotImage
    /// PDF library has been tested with up to 10,000 pages.
    /// </summary>
    /// <seealso cref="PageCollection"/>
    /// <seealso cref="Page" />
    public partial class Pages : ReadOnlyCollectionBase, IDisposable
    {
        private unsafe FPDF_FILEACCESS* _streamInfo = null;
        
        private StreamAdapter _streamAdapter;

        private unsafe void* _pdfPages;

        private Document _parentDocument;

        private int _pageCount;

        private bool _disposed = false;

        /// <summary>
        /// Allocates the native file-access record with CoTaskMemAlloc, sized by Marshal.SizeOf.
        /// The stream adapter fills it, and the pointer is kept in _streamInfo.
        /// </summary>
        private unsafe void ConstructStream(Stream stream, string password)
        {
            FoxitLibrary* library = FoxitLibrary.Get();
            FPDF_FILEACCESS* streamInfo =
                (FPDF_FILEACCESS*)CoTaskMemAlloc((UInt32)Marshal.SizeOf(typeof(FPDF_FILEACCESS)));
            _streamInfo = streamInfo;
            _streamAdapter = FoxitLibrary.CreateStreamAdapter(library, stream, _streamInfo, password);
        }

        /// <summary>
        /// Constructs a PageCollection object that represents the pages contained
        /// in the PDF document from the provided stream that requires a password to be
        /// opened.
        /// </summary>
        /// <param name="stream">The stream containing the PDF document.
        /// </param>
        /// <seealso cref="Page" />
        [Obsolete("Please use PageCollection object")]
        public unsafe Pages(Stream stream, string password)
        {
            _streamAdapter = null;
            _streamInfo = null;
            _pdfPages = null;
            _parentDocument = null;
            _pageCount = 0;
            _disposed = false;
            ConstructStream(stream, password);
        }
        
        /// <summary>
        /// The isInternal flag only selects this overload. It initializes exactly like the public
        /// constructor.
        /// </summary>
        internal unsafe Pages(Stream stream, string password, bool isInternal) { 
            _streamAdapter = null;
            _streamInfo = null;
            _pdfPages = null;
            _parentDocument = null;
            _pageCount = 0;
            _disposed = false;
            ConstructStream(stream, password);

        }

        /// <summary>
        /// Initializes the library before any collection opens a stream.
        /// </summary>
        static unsafe Pages()
        {
            FoxitLibrary.Initialize(FoxitLibrary.Get());
        }

        internal int PageCount
        {
            get { return _pageCount; }
        }

        internal Document ParentDocument
        {
            // Setting the parent also builds the page objects, so it is set once the owning
            // document exists. Document does this in _CreateChildren.
            set { _parentDocument = value; this.MakePages(value); }
            get { return _parentDocument; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private static unsafe void* CoTaskMemAlloc(UInt32 size)
        {
            return (void*)Marshal.AllocCoTaskMem((int)size);
        }

        /// <summary>
        /// One unloaded Page for each page of the document.
        /// </summary>
        private unsafe void MakePages(Document parentDocument)
        {
            _pageCount = Module.GetPageCount(FoxitLibrary.Get(), _streamAdapter.GetPdf());
            for (int i = 0; i < _pageCount; i++)
                this.InnerList.Add(new Page(parentDocument));
        }

        /// <summary>
        /// Loads the page at index from the engine unless it is loaded already.
        /// </summary>
        internal unsafe void LoadPage(int index)
        {
            Page page = (Page)this.InnerList[index];
            if (!page.IsLoaded)
            {
                void* pdfPage = Module.LoadPage(FoxitLibrary.Get(), _streamAdapter.GetPdf(), index);
                if (pdfPage == null)
                    throw new ImageException("Page " + index + " of the PDF document could not be loaded.");
                page.LoadPage(pdfPage);
            }
        }

        internal unsafe void* GetPdf()
        {
            return _streamAdapter.GetPdf();
        }

        /// <summary>
        /// Closes the loaded pages and the document, and frees the file-access record.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                foreach (Page page in this.InnerList)
                    page.ClosePage();
                if (_streamAdapter != null)
                    _streamAdapter.Dispose();
                if (_streamInfo != null)
                    Marshal.FreeCoTaskMem((IntPtr)_streamInfo);
                _streamInfo = null;
                _disposed = true;
            }
        }

        public Page this[int index]
        {
            get {
                // The page is loaded before it is returned, so its handle and size are available.
                // An out-of-range index surfaces from LoadPage or the inner list.
                this.LoadPage(index);

                return ((Page)(this.InnerList[index]));
            }
        }

        public bool Contains(Page page)
        {
            return this.InnerList.Contains(page);
        }

        public int IndexOf(Page page)
        {
            return this.InnerList.IndexOf(page);
        }

        /// <summary>
        /// Copies a portion of a Pages array into a Page array.  
        /// </summary>
        /// <param name="dest">The destination array to copy from Pages</param>
        /// <param name="index">The index in the destination array to start copying Pages</param>
        public virtual void CopyTo(Page[] dest, int index)
        {
            int offset = 0;
            if (offset < this.Count) {
                do {
                    dest[offset + index] = (Page)(this.InnerList[offset]);
                }
                while (++offset < this.Count);
            }
        }
    }

    /// <summary>
    /// A collection of Page objects that make up a PDF document.
    /// </summary>
    /// <seealso cref="Page" />
    public class PageCollection : Pages
    {
        /// <summary>
        /// Constructs a PageCollection object that represents the pages contained
        /// in the PDF document from the provided stream, using the given password.
        /// </summary>
        /// <param name="stream">The stream containing the PDF document.</param>
        /// <param name="password">The password of the PDF document, or null.</param>
        public PageCollection(Stream stream, string password) : base(stream, password, true)
        {
        }
    }
}

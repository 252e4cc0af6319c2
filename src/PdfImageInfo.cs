namespace Atalasoft.Imaging.Codec.Pdf {
    /// <summary>
    /// Extends the ImageInfo class for PDF files.
    /// </summary>
    public partial class PdfImageInfo : ImageInfo {

        /// <summary>
        /// The metadata fields start as null and have no setters here, so each property stays null
        /// unless this partial class assigns it elsewhere.
        /// </summary>
        private string _author = null;
        private string _creator = null;
        private string _keywords = null;
        private string _producer = null;
        private string _subject = null;
        private string _title = null;

        /// <summary>
        /// Takes what it holds from the open document: the size of page frameIndex in pixels at
        /// the resolution, the number of pages and the document's metadata.
        /// </summary>
        internal unsafe PdfImageInfo(int resolution, Document doc, int frameIndex) {
            Page page = doc.Pages[frameIndex];
            Size = new System.Drawing.Size(Module.ToPixels(page.Width, resolution), Module.ToPixels(page.Height, resolution));
            Resolution = new Dpi(resolution, resolution, ResolutionUnit.Inch);
            FrameCount = doc.Pages.Count;
            PixelFormat = Module.GetPixelFormat(FoxitLibrary.Get(), 24);
            void* pdf = doc.Pages.GetPdf();
            _author = GetMetaText(pdf, "Author");
            _creator = GetMetaText(pdf, "Creator");
            _keywords = GetMetaText(pdf, "Keywords");
            _producer = GetMetaText(pdf, "Producer");
            _subject = GetMetaText(pdf, "Subject");
            _title = GetMetaText(pdf, "Title");
        }

        /// <summary>
        /// The engine gives the text as UTF-16LE with its terminator; an empty one is null.
        /// </summary>
        private static unsafe string GetMetaText(void* pdf, string tag) {
            fixed (byte* name = System.Text.Encoding.ASCII.GetBytes(tag + "\0")) {
                byte[] text;
                lock (FoxitMonitor.Get()) {
                    text = new byte[Module.FPDF_GetMetaText(pdf, (sbyte*)name, null, 0)];
                    fixed (byte* buffer = text)
                        Module.FPDF_GetMetaText(pdf, (sbyte*)name, buffer, (uint)text.Length);
                }
                string value = System.Text.Encoding.Unicode.GetString(text).TrimEnd('\0');
                return value.Length == 0 ? null : value;
            }
        }

        /// <summary>
        /// The Author of the PDF.
        /// </summary>
        public string Author {
            get {
                return _author;
            }
        }

        /// <summary>
        /// The Creator of the PDF.
        /// </summary>
        public string Creator {
            get {
                return _creator;
            }
        }

        /// <summary>
        /// The Keywords of the PDF.
        /// </summary>
        public string Keywords {
            get {
                return _keywords;
            }
        }

        /// <summary>
        /// The Producer of the PDF.
        /// </summary>
        public string Producer {
            get {
                return _producer;
            }
        }

        /// <summary>
        /// The Subject of the PDF.
        /// </summary>
        public string Subject {
            get {
                return _subject;
            }
        }

        /// <summary>
        /// The Title of the PDF.
        /// </summary>
        public string Title {
            get {
                return _title;
            }
        }
    }
}

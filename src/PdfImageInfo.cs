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

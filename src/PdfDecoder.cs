using System;
using System.IO;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec.Pdf;
using Atalasoft.Imaging.ImageProcessing;
using Atalasoft.Licensing;


namespace Atalasoft.Imaging.Codec.Pdf
{
    #region PdfDecoder class

    /// <summary>
    /// The basic decoder for PDF images.  This decoder allows you to read
    /// metadata about the images that the decoder can parse, decode a single
    /// image from a stream, decode a single region of an image, read only a
    /// portion of an image from a stream, cancel an image that is being decoded,
    /// and report status while the image is being decoded.  The caller can
    /// register for progress updates by passing a ProgressEvent delegate as one
    /// of the method parameters.
    /// </summary>
    [LicenseProvider(typeof(AtalaLicenseProvider))]
    public partial class PdfDecoder : MultiFramedImageDecoder, IDisposable
    {
        /// <summary>
        /// This private lock object is passed to LicenseManager.LockContext while a license check
        /// has replaced the global context.
        /// </summary>
        private static object _licenseManagerLock = new Object();
        /// <summary>
        /// Stays -1 until an evaluation license with an expiry date is validated, then holds the
        /// days remaining. It is static, so every decoder shares it.
        /// </summary>
        private static int _evaluationDays = -1;
        private bool _disposed;

        private int                 _resolution;
        private SmoothingMode       _smoothingMode;

        /// <summary>
        /// The Resolution setter clamps values to this range. For example, 0 becomes 1 and 5000
        /// becomes 3600.
        /// </summary>
        public const int MINRESOLUTION = 1;
        public const int MAXRESOLUTION = 3600;

        private string _password;

        /// <summary>
        /// Releases any resources allocated by the PdfDecoder.
        /// </summary>
        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Only marks the decoder as disposed, since this class holds no native handle.
                _disposed = true;
            }
        }

        #region Constructor and Destructor
        /// <summary>
        /// Initializes the library once per type, before the first decoder is constructed.
        /// </summary>
        static unsafe PdfDecoder()
        {
            FoxitLibrary.Initialize(FoxitLibrary.Get());
        }

        /// <summary>
        /// Constructs a new PdfDecoder.
        /// </summary>
        public PdfDecoder()
        {
            _disposed = false;
            _resolution = GetDefaultResolution();
            _smoothingMode = SmoothingMode.AntiAlias;
            _password = null;
            // The license check runs in the constructor, so an invalid or expired license throws
            // before the decoder can be used.
            SetLicense();
        }
        #endregion

        #region Descriptive Methods

        /// <summary>
        /// Returns an ImageInfo object that contains the metadata for the PDF
        /// read from the input stream.  By default, the metadata for the first
        /// page of the PDF is returned, however, a different page can be requested
        /// by specifying the desiredFrameIndex as a parameter.
        /// </summary>
        /// <param name="stream">A stream containing the PDF</param>
        /// <param name="frameIndex">The index of the frame in the PDF that is being
        /// requested.  In the case of a PDF every frame contains a PDF page.</param>
        /// <returns>An ImageInfo object containing the metadata for the PDF.</returns>
        /// <exception cref="ImageException">
        /// Thrown for any PDF decoding errors.
        /// </exception>
        public override ImageInfo GetImageInfo(Stream stream, int frameIndex)
        {
            // The document is disposed on every path, including when PdfImageInfo throws.
            // PdfImageInfo must take what it needs from it before returning. If the Document
            // constructor throws, doc is still null and nothing is disposed.
            Document doc = null;
            try
            {
                doc = new Document(stream, _password, true);

                return new PdfImageInfo(_resolution, doc, frameIndex);
            }
            finally
            {
                if(doc != null) doc.Dispose();
            }
        }

        /// <summary>
        /// Renders the page at frameIndex into an image at the decoder's Resolution. Returns null
        /// when the engine can't load that page.
        /// </summary>
        public override unsafe AtalaImage Read(Stream stream, int frameIndex, Atalasoft.Imaging.ProgressEventHandler progress)
        {
            if (progress != null)
                progress(this, new ProgressChangedEventArgs(0, null));
            AtalaImage image;
            using (Document doc = new Document(stream, _password, true))
                image = (AtalaImage)Module.RenderPage(FoxitLibrary.Get(), doc.Pages.GetPdf(), frameIndex, _smoothingMode, _resolution);
            if (image != null)
                image.Resolution = new Dpi(_resolution, _resolution, ResolutionUnit.Inch);
            if (progress != null)
                progress(this, new ProgressChangedEventArgs(100, null));
            return image;
        }

        /// <summary>
        /// A new decoder renders at 96 dots per inch, a screen's resolution.
        /// </summary>
        private static int GetDefaultResolution()
        {
            return 96;
        }

        /// <summary>
        /// Without a frame index, the first page is read.
        /// </summary>
        public override AtalaImage Read(Stream stream, Atalasoft.Imaging.ProgressEventHandler progress)
        {
            return Read(stream, 0, progress);
        }

        /// <summary>
        /// Returns an ImageInfo object that contains the metadata for the PDF
        /// read from the input stream.  The metadata is for the first page of the PDF.
        /// </summary>
        /// <param name="stream">A stream containing the PDF</param>
        /// <returns>An ImageInfo object containing the metadata for the PDF.</returns>
        /// <exception cref="ImageException">
        /// Thrown for any PDF decoding errors.
        /// </exception>
        public override ImageInfo GetImageInfo(Stream stream)
        {
            return GetImageInfo(stream, 0);
        }

        #endregion

        #region Progress and ReadRegion
       
        /// <summary>
        /// Decode an image from a stream.  The image being decoded contains
        /// only the region specified in the ROI argument.
        /// </summary>
        /// <param name="stream">The stream to read the image from.</param>
        /// <param name="region">The region to read from the PDF stream.</param>
        /// <param name="frameIndex">The index of the PDF page to draw.</param>
        /// <param name="progress">A ProgressEvent delegate that will receive
        /// progress updates.</param>
        /// <returns>Returns a single AtalaImage that represents the image that was
        /// decoded.</returns>
        /// <exception cref="ImageException">
        /// Thrown for any decoding errors.
        /// </exception>
        public virtual AtalaImage ReadRegion(Stream stream, System.Drawing.Rectangle region, int frameIndex, Atalasoft.Imaging.ProgressEventHandler progress)
        {
            AtalaImage image = this.Read(stream, frameIndex, progress);
            if (image != null)
            {
                // If the crop produced a new image, the full page image is disposed and the crop
                // is returned. If the crop worked in place, that same image is returned.
                ImageCommand crop = new CropCommand(region);
                ImageResults results = crop.Apply(image);
                // unless the app intentionally allowed the crop to mutate
                // the original image undo the mutate
                   if (!results.IsImageSourceImage)
                   {
                       image.Dispose();
                       image = results.Image;
                }
            }
            return image;
        }
    
        #endregion

        #region every other parameter

        /// <summary>
        /// Specifies the Password for decrypting the PDF.  Setting Password to
        /// null means that no password is needed.  Setting Password to any other
        /// string means that the PDF must be unencrypted with the password, and an
        /// exception will be thrown if the password is incorrect, or if no password
        /// is supplied for the PDF.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Sets and gets the resolution of the image that will be returned from the
        /// PdfDecoder.  Any attempt to set this value to less than the value for
        /// PdfDecoder.MINRESOLUTION will force the value to be equal to
        /// PdfDecoder.MINRESOLUTION.  Similarly, any attempt to set this value
        /// greater than PdfDecoder.MAXRESOLUTION will force the value to be equal
        /// to PdfDecoder.MAXRESOLUTION.  Because of the rendering model of the
        /// graphics we are using there is a corresponding relationship between
        /// resolution and the memory that is necessary to hold the bitmap during
        /// decoding.  This relationship is not linear, so you will need to do some
        /// experimentation to find the appropriate resolution for decoding your
        /// files.
        /// </summary>
        public int Resolution
        {
            set
            {
                // Out-of-range values are clamped, not rejected.
                if (value < MINRESOLUTION)
                    _resolution = MINRESOLUTION;
                else if (value > MAXRESOLUTION)
                    _resolution = MAXRESOLUTION;
                else
                    _resolution = value;

            }
            get
            {
                return _resolution;
            }

        }

        /// <summary>
        /// Specifies the SmoothingMode that will be used when a PDF is being rendered to a bitmap.
        /// </summary>
        [Obsolete("This property is ignored.")]
        public SmoothingMode SmoothingMode
        {
            get { return _smoothingMode; }
            set { _smoothingMode = value; }
        }

        #endregion

        private void SetLicense()
        {
            // At runtime the process-wide license context is swapped, so locking on the
            // LicenseManager type serializes this across threads. The finally block restores the
            // previous context even when validation throws. In other usage modes the current
            // context is used unchanged.
            if (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
                lock (typeof(System.ComponentModel.LicenseManager)) {
                    LicenseContext oldContext =
                        System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        System.ComponentModel.LicenseManager.CurrentContext = new AtalaLicenseContext();
                        // Blocks other code from changing the context until UnlockContext runs in
                        // the finally block.
                        LicenseManager.LockContext(_licenseManagerLock);
                        ValidateLicense();
                    } finally {
                        System.ComponentModel.LicenseManager.UnlockContext(_licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = oldContext;
                    }
                }
            } else {
                ValidateLicense();
            }
        }

        private void ValidateLicense()
        {
            AtalaLicense lic;
            License license = null;

            if(LicenseManager.IsValid(this.GetType(), this, out license)) 
            {
                lic = (AtalaLicense)license;
                
                // A license that loads but reports an error string is rejected with that message.
                if (lic.ErrorString != null)
                    throw new AtalasoftLicenseException(
                        typeof(PdfDecoder), this, lic.ErrorString);

                if (lic.GetFlag("Evaluation") != null)
                {
                    // DateTime.MinValue means no expiry date, so such an evaluation license is
                    // accepted without a day count.
                    if (lic.Expiration != DateTime.MinValue)
                    {
                        // Counts whole days from today. An expiry three days ahead gives 3. On the
                        // expiry date itself the count is 0, and the license is rejected.
                        TimeSpan diff = lic.Expiration - System.DateTime.Today;
                        if (diff.Days <= 0)
                        {
                            throw new AtalasoftLicenseException(
                          typeof(PdfDecoder), this, "The Atalasoft dotImage PDF evaluation has expired.  Please purchase a license from www.vendor.example.");
                        }
                        _evaluationDays = diff.Days;
                    }
                }
            }
            // The license object is disposed whether or not it was valid.
            if (license != null)
                license.Dispose(); // release the license handle after we are all done with it.
        }

    }
    #endregion

    #region WrongPasswordException class
    [Serializable]
    public class WrongPasswordException : Exception
    {
        /// <summary>
        /// Serializable exceptions need this constructor to be rebuilt from serialized data.
        /// </summary>
        protected WrongPasswordException(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context) : base (info, context)
        {
        }
        public WrongPasswordException(string message, Exception innerException) : base (message, innerException)
        {
        }
        public WrongPasswordException(string message) : base (message)
        {
        }                 
    }
    #endregion
}

/*
 * Builds a PDF document's page collection from a stream, or from a BinaryReader's underlying
 * stream, with or without a password, after checking the licence. Each constructor validates the
 * licence, then creates the PageCollection and links it back to this document. Dispose releases
 * the pages once. Resolution is one value shared by all pages.
 */
using System;
using System.IO;
using System.ComponentModel; // Licensing
using Atalasoft.Licensing;
using Atalasoft.Imaging;


namespace Atalasoft.Imaging.Codec.Pdf
{
    public partial class Document : IDisposable
    {
        private PageCollection _pages;
        private bool _disposed = false;

        // We will store one resolution for use in all pages
        private Dpi _resolution = new Dpi(96, 96, ResolutionUnit.Inch);
        
        // Support for licensing
        private static object _licenseManagerLock = new object();
        /// <summary>
        /// Stays -1 until an evaluation licence with an expiration date validates, then holds the
        /// days left. It is static, so all documents share it.
        /// </summary>
        private static int _evaluationDays = -1;

        public PageCollection Pages
        {
            get { return _pages; }
        }

        public Dpi Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

        public Document(Stream stream, string password)
        {
            SetLicense();
            // The licence is checked first, so a licence failure throws before any page data is
            // read.
            _pages = new PageCollection(stream, password);
            _pages.ParentDocument = this;
        }

        public Document(BinaryReader reader, string password)
        {
            SetLicense();
            // Only the reader's base stream is passed on; the reader itself is not kept.
            _pages = new PageCollection(reader.BaseStream, password);
            _pages.ParentDocument = this;
        }

        public Document(Stream stream)
        {
            SetLicense();
            _pages = new PageCollection(stream, null);
            _pages.ParentDocument = this;
        }

        public Document(BinaryReader reader)
        {
            SetLicense();
            _pages = new PageCollection(reader.BaseStream, null);
            _pages.ParentDocument = this;
        }

        private void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls dispose the pages only once.
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    _pages.Dispose();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Close any open files for this codec.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void SetLicense()
        {
			if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
				// Locking on the LicenseManager type serializes this context swap, and the finally
				// block restores the previous context even when validation throws.
				lock (typeof(LicenseManager))
				{
					LicenseContext old = LicenseManager.CurrentContext;
					try
					{
						LicenseManager.CurrentContext = new AtalaLicenseContext();

						LicenseManager.LockContext(_licenseManagerLock);
						ValidateLicense();
					}
					finally
					{
						LicenseManager.UnlockContext(_licenseManagerLock);
						LicenseManager.CurrentContext = old;
					}
				}
			}
			else
				ValidateLicense();
        }

        private void ValidateLicense()
        {
            AtalaLicense l = null;
            License license = null;

            // A failed IsValid throws nothing here; only an error string or an expired evaluation
            // throws.
            if (LicenseManager.IsValid(typeof(PdfDecoder), this, out license))
            {
                l = (AtalaLicense)license;
                if (l.ErrorString != null)
                    throw new AtalasoftLicenseException(typeof(PdfDecoder), this, l.ErrorString);
                else
                {
					if (l.GetFlag("Evaluation") != null)
					{
						DateTime expire = l.Expiration;
						// MinValue means no expiration date, so such an evaluation is never
						// treated as expired.
						if (expire != DateTime.MinValue)
						{
							TimeSpan days = expire - DateTime.Today;
							// days.Days drops partial days, so expiring today gives 0 and throws,
							// while tomorrow gives 1 and passes.
							if (days.Days <= 0)
								throw new AtalasoftLicenseException(typeof(PdfDecoder), this,
									"The Atalasoft dotImage PDF evaluation has expired.  Please purchase a license from www.vendor.example.");
							_evaluationDays = days.Days;
						}
					}
                }
            }
            if (license != null)
                license.Dispose();
        }
    }
}

using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;

using Atalasoft;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec.Pdf;

namespace Atalasoft.Imaging.Codec.Pdf
{
    /// <summary>
    /// A wrapper around the Atalasoft dotImage PDF library for reading a PDF 
    /// document from a stream. 
    /// </summary>
    public sealed unsafe partial class Document : IDisposable
    {
        /// <summary>
        /// Boundary values run from 0 to 5 and are not separate bits, so this OR evaluates to 7.
        /// </summary>
        private static PageBoundary s_pageBoundary =
            PageBoundary.ArtBox | PageBoundary.BleedBox | PageBoundary.CropBox |
            PageBoundary.Default | PageBoundary.MediaBox | PageBoundary.TrimBox;

        private Pages _pages;
        private Summary _summary;
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the Document class from a stream.
        /// </summary>
        /// <param name="stream">The stream to load the PDF document from which
        /// requires a password to be decrypted.</param>
        /// <param name="password">A valid string. Password cannot be null or an
        /// empty string. This string can be up to 32 bytes long.</param>
        /// <exception cref="WrongPasswordException">Thrown if the password is wrong.</exception>
        [Obsolete("Is obsolete, please use Document(Stream stream, String password)")]
        public Document(Stream stream, string password)
        {
            // The obsolete constructors build a Pages collection. The internal constructor builds
            // a PageCollection instead.
            _pages = new Pages(stream, password);
            _summary = new Summary();
            _CreateChildren();
        }

        /// <summary>
        /// Initializes a new instance of the Document class from a stream.
        /// </summary>
        /// <param name="stream">The stream to load the PDF document from.
        /// </param>
        public Document(Stream stream)
        {
            _pages = new Pages(stream, null);
            _summary = new Summary();
            _CreateChildren();
        }

        internal Document(Stream stream, string password, bool isInternal)
        {
            _pages = new PageCollection(stream, password);
            _summary = new Summary();
            _CreateChildren();
        }

        /// <summary>
        /// Links the pages back to this document. That step builds the page objects, so it must
        /// follow creation of _pages.
        /// </summary>
        private void _CreateChildren()
        {
            if (_pages != null)
                _pages.ParentDocument = this;
        }

        /// <summary>
        /// Releases all resources used by the IDisposable object 
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing. Only the page collection is disposed here.
            if (!_disposed)
            {
                if (_pages != null)
                    _pages.Dispose();

                GC.SuppressFinalize(this);
                _disposed = true;
            }

        }

        /// <summary>
        /// Gets the version of the PDF
        /// </summary>
        public string Version
        {
            get
            {
                // A fixed string that is not read from the document.
                return "1.6";
            }
        }

        /// <summary>
        /// Gets the Pages collection from the PDF document.
        /// </summary>
        /// <seealso cref="Pages" />
        public Pages Pages
        {
            get
            {
                return _pages;
            }
        }

        /// <summary>
        /// Draws the full PDF document onto the provided graphics object using
        /// the given page boundary.
        /// This method throws an ImageException exception if there is any problem
        /// rendering the PDF document.
        /// </summary>
        /// <param name="graphics">Specifies the graphics on which to draw the PDF document.
        /// </param>
        /// <param name="pageBoundary">Specifies the boundary of the page specified in the
        /// PDF document that needs to be drawn.</param>
        /// <seealso cref="Page.Draw(System.Drawing.Graphics, PageBoundary)" />
        /// <returns>Summary of any errors the occurred while drawing the page(s).
        /// </returns>
        /// <seealso cref="Summary" />
        public Summary Draw(Graphics graphics, PageBoundary pageBoundary)
        {
            // Null render settings select the defaults.
            return Draw(graphics, pageBoundary, null);
        }

        /// <summary>
        /// Draws the full PDF document onto the provided graphics object using
        /// the given render settings.
        /// This method throws an ImageException exception if there is any problem
        /// rendering the PDF document.
        /// <note>Passing a null value for renderSettings uses the default rendering settings.</note>
        /// </summary>
        /// <param name="graphics">Specifies the graphics on which to draw the PDF document.
        /// </param>
        /// <param name="renderSettings">Specifies the settings that defines the rendering process.
        /// </param>
        /// <returns>Summary of any errors the occurred while drawing the page(s).
        /// </returns>
        /// <seealso cref="Summary"/>
        public Summary Draw(Graphics graphics, RenderSettings renderSettings)
        {
            return Draw(graphics, PageBoundary.Default, renderSettings);
        }

        /// <summary>
        /// Draws the full PDF document onto the provided graphics object.
        /// This method throws an ImageException exception if there is any problem
        /// rendering the PDF document.
        /// </summary>
        /// <param name="graphics">Specifies the graphics on which to draw the PDF document.
        /// </param>
        /// <returns>Summary of any errors the occurred while drawing the page(s).
        /// </returns>
        /// <seealso cref="Summary"/>
        public Summary Draw(Graphics graphics)
        {
            return Draw(graphics, PageBoundary.Default, null);
        }
    }
}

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

        private Summary _summary;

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
        /// Draws every page onto the provided graphics object as Page.Draw does, each one below
        /// the one before.
        /// </summary>
        public Summary Draw(Graphics graphics, PageBoundary pageBoundary, RenderSettings renderSettings)
        {
            GraphicsState state = graphics.Save();
            try
            {
                foreach (Page page in _pages)
                {
                    page.Draw(graphics, pageBoundary, renderSettings);
                    graphics.TranslateTransform(0, page.GetBoundsInPixels(pageBoundary, (int)_resolution.X).Height);
                }
            }
            finally
            {
                graphics.Restore(state);
            }
            return new Summary();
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

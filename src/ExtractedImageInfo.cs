using System.Drawing.Drawing2D;
using Atalasoft.Imaging;

namespace Atalasoft.Imaging.Codec.Pdf
{
    /// <summary>
    /// Holds an image extracted from a PDF page together with its transformation.
    /// </summary>
    public class ExtractedImageInfo
    {
        /// <summary>
        /// Both values are stored as passed. This class holds the references and neither copies nor
        /// disposes them.
        /// </summary>
        private AtalaImage _image;
        private Matrix _transformation;

        /// <summary>
        /// Constructs a new ExtractedImageInfo object.
        /// </summary>
        public ExtractedImageInfo(AtalaImage image, Matrix transformation)
        {
            _image = image;
            _transformation = transformation;
        }

        /// <summary>
        /// The extracted image.
        /// </summary>
        public AtalaImage Image
        {
            get { return _image; }
        }

        /// <summary>
        /// The transformation of the extracted image on the page.
        /// </summary>
        public Matrix Transformation
        {
            get { return _transformation; }
        }
    }
}

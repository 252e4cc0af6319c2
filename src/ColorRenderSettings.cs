using System.Drawing;

namespace Atalasoft.Imaging.Codec.Pdf
{
    /// <summary>
    /// Specifies the behavior of the color transformation when performing a draw operation.
    /// </summary>
    public enum ColorTransformationMode
    {
       /// <summary>
       /// Specifies a faster transformation algorithm at the cost of accuracy.
       /// </summary>
       HighSpeed = 0,
    }

    /// <summary>
    /// Specifies the settings that define the rendering process when
    /// rendering PDF pages contained in the PDF document.
    /// </summary>
    /// <see cref="RenderSettings"/>
    public class ColorRenderSettings
    {
        /// <summary>
        /// Both settings are plain fields with no validation, so any Color, including a transparent
        /// one, is stored as given.
        /// </summary>
        private Color _backColor;
        private ColorTransformationMode _mode;

        /// <summary>
        /// Constructs a new ColorRenderSettings object
        /// </summary>
        public ColorRenderSettings()
        {
            // The defaults are a white background and the high-speed transform, the only mode the
            // enum defines.
            _backColor = Color.White;
            _mode = ColorTransformationMode.HighSpeed;
        }

        /// <summary>
        /// The background color to use when drawing a PDF page.
        /// </summary>
        /// <see cref="Page.Draw(Graphics, RenderSettings)"/>
        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }

        /// <summary>
        /// The ColorTransformationMode to use when drawing a PDF page.
        /// </summary>
        /// <see cref="Page.Draw(Graphics, RenderSettings)"/>
        public ColorTransformationMode RenderMode
        {
            get { return _mode; }
            set { _mode = value; }
        }
    }
}

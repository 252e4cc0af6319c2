using System;
using Atalasoft.Imaging;


namespace Atalasoft.Imaging.Codec.Pdf
{
    /// <summary>
    /// Specifies the types of annotations to draw when drawing PDF pages.
    /// </summary>
    /// <see cref="RenderSettings"/>
    /// <see cref="Page.Draw(System.Drawing.Graphics, RenderSettings)"/>
    [Flags]
    public enum AnnotationRenderSettings
    {
        /// <summary>
        /// Does not render any annotations.
        /// </summary>
        None = 0,

        /// <summary>
        /// Does not render any annotations.
        /// </summary>
        RenderNone = 0,

        /// <summary>
        /// Specifies a 3D annotation.
        /// </summary>
        Render3DAnnotation = 1,

        /// <summary>
        /// Specifies a caret (or an I-beam) annotation.
        /// </summary>
        RenderCaretAnnotation = 2,

        /// <summary>
        /// Specifies a circle annotation.
        /// </summary>
        RenderCircleAnnotation = 4,

        /// <summary>
        /// Specifies a file attachment annotation.
        /// </summary>
        RenderFileAttachmentAnnotation = 8,

        /// <summary>
        /// Specifies a free text annotation.
        /// </summary>
        RenderFreeTextAnnotation = 16,

        /// <summary>
        /// Specifies a highlight annotation.
        /// </summary>
        RenderHighlightAnnotation = 32,

        /// <summary>
        /// Specifies an ink annotation.
        /// </summary>
        RenderInkAnnotation = 64,

        /// <summary>
        /// Specifies a line annotation.
        /// </summary>
        RenderLineAnnotation = 128,

        /// <summary>
        /// Specifies a link annotation.
        /// </summary>
        RenderLinkAnnotation = 256,

        /// <summary>
        /// Specifies a movie annotation.
        /// </summary>
        RenderMovieAnnotation = 512,

        /// <summary>
        /// Specifies a polygon annotation.
        /// </summary>
        RenderPolygonAnnotation = 1024,

        /// <summary>
        /// Specifies a polyline annotation.
        /// </summary>
        RenderPolylineAnnotation = 2048,

        /// <summary>
        /// Specifies a popup annotation.
        /// </summary>
        RenderPopupAnnotation = 4096,

        /// <summary>
        /// Specifies a printer mark annotation.
        /// </summary>
        RenderPrinterMarkAnnotation = 8192,

        /// <summary>
        /// Specifies a rubber stamp annotation.
        /// </summary>
        RenderRubberStampAnnotation = 16384,

        /// <summary>
        /// Specifies a screen annotation.
        /// </summary>
        RenderScreenAnnotation = 32768,

        /// <summary>
        /// Specifies a sound annotation.
        /// </summary>
        RenderSoundAnnotation = 65536,

        /// <summary>
        /// Specifies a squar annotation.
        /// </summary>
        RenderSquareAnnotation = 131072,

        /// <summary>
        /// Specifies a squiggly underline annotation.
        /// </summary>
        RenderSquigglyUnderlineAnnotation = 262144,

        /// <summary>
        /// Specifies a strike out annotation.
        /// </summary>
        RenderStrikeOutAnnotation = 524288,

        /// <summary>
        /// Specifies a text annotation.
        /// </summary>
        RenderTextAnnotation = 1048576,

        /// <summary>
        /// Specifies a trap net annotation.
        /// </summary>
        RenderTrapNetAnnotation = 2097152,

        /// <summary>
        /// Specifies an underlin annotation.
        /// </summary>
        RenderUnderlineAnnotation = 4194304,

        /// <summary>
        /// Specifies a watermark annotation.
        /// </summary>
        RenderWatermarkAnnotation = 8388608,

        /// <summary>
        /// Specifies a widget annotation.
        /// </summary>
        RenderWidgetAnnotation = 16777216,

        /// <summary>
        /// Specifies all annotation.
        /// </summary>
        RenderAll = Render3DAnnotation | RenderCaretAnnotation | RenderCircleAnnotation |
        RenderFileAttachmentAnnotation | RenderFreeTextAnnotation |
        RenderHighlightAnnotation | RenderInkAnnotation | RenderLinkAnnotation |
        RenderLineAnnotation | RenderMovieAnnotation | RenderPolygonAnnotation |
        RenderPopupAnnotation | RenderPolylineAnnotation | RenderPrinterMarkAnnotation |
        RenderRubberStampAnnotation | RenderScreenAnnotation | RenderSoundAnnotation |
        RenderSquareAnnotation | RenderSquigglyUnderlineAnnotation | RenderStrikeOutAnnotation |
        RenderTextAnnotation | RenderTrapNetAnnotation | RenderUnderlineAnnotation |
        RenderWatermarkAnnotation | RenderWidgetAnnotation
    }
    /// <summary>
    /// Specifies the settings that defines the rendering process when
    /// rendering PDF pages contained in the PDF document.
    /// </summary>
    /// <seealso cref="ColorRenderSettings"/>
    /// <seealso cref="FontSubstitutionMap"/>
    /// <seealso cref="Page.Draw(System.Drawing.Graphics, RenderSettings)"/>
    public class RenderSettings
    {
        /// <summary>
        /// Annotations default to RenderAll, the OR of the 25 single-bit kinds from 1 to 16777216,
        /// giving 33554431. None and RenderNone are both 0. The font and colour settings have no
        /// setter and stay null unless this class assigns them.
        /// </summary>
        private AnnotationRenderSettings _annotations = AnnotationRenderSettings.RenderAll;
        private FontSubstitutionMap _fontSubstitutionMap = null;
        private ColorRenderSettings _colorRenderSettings = null;

        /// <summary>
        /// Constructs a new RenderSettings object.
        /// </summary>
        public RenderSettings()
        {
        }

        /// <summary>
        /// Gets or sets the annotation settings to use when drawing PDF pages.
        /// </summary>
        /// <seealso cref="Page.Draw(System.Drawing.Graphics, RenderSettings)"/>
        public AnnotationRenderSettings AnnotationSettings
        {
            get { return _annotations; }
            set { _annotations = value; }
        }

        /// <summary>
        /// Gets the FontSubstitutionMap to use when drawing PDF pages.
        /// </summary>
        /// <seealso cref="FontSubstitutionMap"/>
        /// <seealso cref="Page.Draw(System.Drawing.Graphics, RenderSettings)"/>
        public FontSubstitutionMap FontSubstitutionMap
        {
            get { return _fontSubstitutionMap; }
        }

        /// <summary>
        /// Gets the ColorRenderSettings to use when drawing PDF pages.
        /// </summary>
        /// <seealso cref="ColorRenderSettings"/>
        /// <seealso cref="Page.Draw(System.Drawing.Graphics, RenderSettings)"/>
        public ColorRenderSettings ColorSettings
        {
            get { return _colorRenderSettings; }
        }
    
        
    }
}

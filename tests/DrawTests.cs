/*
 * Renders pages with Page.Draw and Document.Draw onto a 200 x 200 black bitmap and reads single
 * pixels back. The tests check how the chosen page boundary and /Rotate 90 place the content, and
 * that annotation appearances depend on RenderSettings. They also check how Document.Draw stacks
 * pages, what ExtractImages returns and how FontSubstitutionMap keys its fonts.
 */
using System.Collections;
using System.Linq;
using System.Drawing;
using System.IO;
using Xunit;
using static Atalasoft.Imaging.Codec.Pdf.Tests.PdfDecoderTests;

namespace Atalasoft.Imaging.Codec.Pdf.Tests
{
    public class DrawTests
    {
        // 200 x 250 points cropped to 50..150 both ways: a red square on 50..100, a blue one outside
        // the crop box on 0..40 across and 160..200 up, and a square annotation whose appearance is
        // green on 110..140.
        private static Document Cropped(string rotate = "")
        {
            Document doc = new Document(PdfFiles.Build(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                $"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 250] /CropBox [50 50 150 150] {rotate} /Contents 4 0 R /Annots [5 0 R] >>",
                PdfFiles.Stream("", "1 0 0 rg 50 50 50 50 re f 0 0 1 rg 0 160 40 40 re f"),
                "<< /Type /Annot /Subtype /Square /Rect [110 110 140 140] /F 4 /AP << /N 6 0 R >> >>",
                PdfFiles.Stream("/Type /XObject /Subtype /Form /BBox [110 110 140 140]", "0 1 0 rg 110 110 30 30 re f"),
                "<< >>"), null, true);
            // At 72 dpi one point is one pixel, which every pixel coordinate in these tests relies
            // on.
            doc.Resolution = new Dpi(72, 72, ResolutionUnit.Inch);
            return doc;
        }

        private static Bitmap Draw(System.Action<Graphics> draw)
        {
            Bitmap bitmap = new Bitmap(200, 200);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // The black background tells area outside the drawn page apart from the page's
                // white.
                graphics.Clear(Color.Black);
                draw(graphics);
            }
            return bitmap;
        }

        [Fact]
        public void TheBoundaryChoosesWhatLandsWhere()
        {
            using (Document doc = Cropped())
            {
                Bitmap crop = Draw(g => doc.Pages[0].Draw(g, PageBoundary.CropBox));
                // With the crop box, pixel x is point x minus 50 and pixel y is 150 minus point y.
                // The red square therefore covers pixels 0..50 across and 50..100 down, and (150,
                // 150) lies beyond the 100 x 100 crop area, so it stays black.
                AssertColor(Color.Red, crop.GetPixel(25, 75));
                AssertColor(Color.Black, crop.GetPixel(150, 150));
                Bitmap media = Draw(g => doc.Pages[0].Draw(g, PageBoundary.MediaBox));
                // With the whole 200 x 250 media box, pixel y is 250 minus point y. Red covers y
                // 150..200, blue covers x 0..40 and y 50..90, and (75, 75) is the blank page, so
                // it is white.
                AssertColor(Color.Red, media.GetPixel(75, 175));
                AssertColor(Color.Blue, media.GetPixel(25, 75));
                AssertColor(Color.White, media.GetPixel(75, 75));
                // The page has no trim box, so the default is the crop box.
                Assert.Equal(crop.GetPixel(25, 75), Draw(g => doc.Pages[0].Draw(g)).GetPixel(25, 75));
            }
            // Turned a quarter clockwise, the square comes to the top left of the crop box.
            using (Document doc = Cropped("/Rotate 90"))
            {
                AssertColor(Color.Red, Draw(g => doc.Pages[0].Draw(g, PageBoundary.CropBox)).GetPixel(25, 25));
                Bitmap media = Draw(g => doc.Pages[0].Draw(g, PageBoundary.MediaBox));
                // On the media box turned clockwise, pixel x is point y and pixel y is point x.
                // Red stays at 50..100 both ways, and blue moves to x 160..200, y 0..40.
                AssertColor(Color.Red, media.GetPixel(75, 75));
                AssertColor(Color.Blue, media.GetPixel(180, 20));
                AssertColor(Color.White, media.GetPixel(25, 25));
            }
        }

        [Fact]
        public void AnnotationsAreDrawnUnlessTheSettingsSayNone()
        {
            using (Document doc = Cropped())
            {
                // The annotation's 110..140 square lands at pixel x 60..90, y 10..40 in crop-box
                // coordinates. Its PDF green 0 1 0 is full green, which is Color.Lime rather than
                // Color.Green.
                AssertColor(Color.Lime, Draw(g => doc.Pages[0].Draw(g, new RenderSettings())).GetPixel(75, 25));
                RenderSettings none = new RenderSettings { AnnotationSettings = AnnotationRenderSettings.None };
                AssertColor(Color.White, Draw(g => doc.Pages[0].Draw(g, none)).GetPixel(75, 25));
            }
        }

        [Fact]
        public void DocumentDrawPutsEachPageBelowTheOneBefore()
        {
            using (Document doc = new Document(PdfFiles.TwoPages(), null, true))
            {
                doc.Resolution = new Dpi(72, 72, ResolutionUnit.Inch);
                // Page 1 fills y 0..100. Page 2, 50 x 100 after its turn, starts at y 100, so its
                // blue and red appear 100 pixels below where the decoder test finds them, and x
                // 100 beside it stays black.
                Bitmap bitmap = Draw(g => doc.Draw(g));
                AssertColor(Color.Red, bitmap.GetPixel(25, 50));
                AssertColor(Color.Blue, bitmap.GetPixel(12, 125));
                AssertColor(Color.Red, bitmap.GetPixel(37, 125));
                AssertColor(Color.Black, bitmap.GetPixel(100, 150));
            }
        }

        [Fact]
        public void ExtractImagesGivesThePixelsAndPlacement()
        {
            using (Document doc = new Document(PdfFiles.TwoPages(), null, true))
            {
                // Page 1 holds only a fill and text, so it yields no images.
                Assert.Empty(doc.Pages[0].ExtractImages());
                ExtractedImageInfo image = Assert.Single(doc.Pages[1].ExtractImages());
                // The 8-bit RGB image comes back in the engine's three-byte format, which
                // ExtractImages maps to 24 bits per pixel.
                Assert.Equal(PixelFormat.Pixel24bppBgr, image.Image.PixelFormat);
                Bitmap bitmap = image.Image.ToBitmap();
                Assert.Equal(new Size(2, 2), bitmap.Size);
                // Pixels follow the image data's row order: red and green on top, blue and white
                // below. They are compared by ARGB so named and unnamed colours match.
                Assert.Equal(new[] { Color.Red, Color.Lime, Color.Blue, Color.White }.Select(c => c.ToArgb()),
                    new[] { bitmap.GetPixel(0, 0), bitmap.GetPixel(1, 0), bitmap.GetPixel(0, 1), bitmap.GetPixel(1, 1) }.Select(c => c.ToArgb()));
                // The matrix is the content's cm operator, 100 0 0 50 0 0, which scales the unit
                // image to the 100 x 50 page; the page's /Rotate is not part of it.
                Assert.Equal(new float[] { 100, 0, 0, 50, 0, 0 }, image.Transformation.Elements);
            }
        }

        [Fact]
        public void TheFontMapKeepsOneFontAName()
        {
            FontSubstitutionMap map = new FontSubstitutionMap();
            map.SearchPath = "/fonts";
            map.Add("Helvetica", "helvetica.ttf");
            map.Add("Helvetica", new MemoryStream());
            map.Add("Courier", "courier.ttf");
            // Adding Helvetica twice, once by path and once by stream, still leaves one name. The
            // names are sorted because their order is not relied on.
            Assert.Equal(new[] { "Courier", "Helvetica" }, new ArrayList(map.FontNames).ToArray().OrderBy(n => n));
            map.Clear();
            Assert.Empty(map.FontNames);
        }
    }
}

/*
 * Checks PdfDecoder's page reads, region reads, image info, progress reports, passwords and
 * resolution limits against freshly generated PDF streams. Each decoder is built without its
 * constructor, so no licence check runs. Colours are compared with a tolerance below 8 per
 * channel.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using Xunit;

namespace Atalasoft.Imaging.Codec.Pdf.Tests
{
    public class PdfDecoderTests
    {
        // Past the licence check: a decoder without its constructor, set up through its properties.
        internal static PdfDecoder Decoder(int resolution, string password = null)
        {
            // GetUninitializedObject allocates the decoder with every field at its default and
            // runs no constructor, so only the properties set here are configured.
            PdfDecoder decoder = (PdfDecoder)FormatterServices.GetUninitializedObject(typeof(PdfDecoder));
            decoder.Resolution = resolution;
            decoder.Password = password;
            return decoder;
        }

        internal static void AssertColor(Color expected, Color actual)
        {
            // Each channel may differ from the expected value by up to 7, so colours that are
            // close still pass.
            Assert.True(System.Math.Abs(expected.R - actual.R) < 8 && System.Math.Abs(expected.G - actual.G) < 8
                && System.Math.Abs(expected.B - actual.B) < 8, $"expected {expected}, got {actual}");
        }

        [Theory]
        [InlineData(72)]
        [InlineData(144)]
        public void ReadsBothPagesAtTheResolution(int resolution)
        {
            // Scale from points to pixels: 144 dpi gives 2, so the 200 x 100 page becomes 400 x
            // 200.
            int s = resolution / 72;
            using (AtalaImage image = Decoder(resolution).Read(PdfFiles.TwoPages(), null))
            {
                Assert.Equal(new Size(200 * s, 100 * s), new Size(image.Width, image.Height));
                Assert.Equal(resolution, image.Resolution.X);
                Bitmap bitmap = image.ToBitmap();
                // (120, 80) lies in the white right half, below the text at the top right.
                AssertColor(Color.Red, bitmap.GetPixel(25 * s, 50 * s));
                AssertColor(Color.White, bitmap.GetPixel(120 * s, 80 * s));
            }
            // The second page, 100 x 50 points, is turned a quarter clockwise.
            using (AtalaImage image = Decoder(resolution).Read(PdfFiles.TwoPages(), 1, null))
            {
                // The quarter turn swaps the page's size, so 100 x 50 points gives a 50 x 100
                // image.
                Assert.Equal(new Size(50 * s, 100 * s), new Size(image.Width, image.Height));
                Bitmap bitmap = image.ToBitmap();
                // Turned clockwise, the page's bottom-left blue moves to the top left, red to the
                // top right, green to the bottom right and white to the bottom left.
                AssertColor(Color.Blue, bitmap.GetPixel(12 * s, 25 * s));
                AssertColor(Color.Red, bitmap.GetPixel(37 * s, 25 * s));
                AssertColor(Color.Lime, bitmap.GetPixel(37 * s, 75 * s));
                AssertColor(Color.White, bitmap.GetPixel(12 * s, 75 * s));
            }
        }

        [Fact]
        public void ReadRegionIsThatPartOfThePage()
        {
            // The whole first page at 72 dpi is the reference, and the region must equal it pixel
            // for pixel from offset (90, 10).
            Bitmap page = Decoder(72).Read(PdfFiles.TwoPages(), null).ToBitmap();
            using (AtalaImage region = Decoder(72).ReadRegion(PdfFiles.TwoPages(), new Rectangle(90, 10, 30, 40), 0, null))
            {
                Assert.Equal(new Size(30, 40), new Size(region.Width, region.Height));
                Bitmap bitmap = region.ToBitmap();
                for (int y = 0; y < 40; y++)
                    for (int x = 0; x < 30; x++)
                        Assert.Equal(page.GetPixel(x + 90, y + 10), bitmap.GetPixel(x, y));
            }
        }

        [Fact]
        public void GetImageInfoGivesThePageSizePageCountAndMetadata()
        {
            // At 144 dpi the 200 x 100 point first page reports 400 x 200 pixels, while FrameCount
            // covers the whole document.
            PdfImageInfo info = (PdfImageInfo)Decoder(144).GetImageInfo(PdfFiles.TwoPages());
            Assert.Equal(new Size(400, 200), info.Size);
            Assert.Equal(144, info.Resolution.X);
            Assert.Equal(2, info.FrameCount);
            Assert.Equal(PixelFormat.Pixel24bppBgr, info.PixelFormat);
            // Title, Author and Producer come from the Info dictionary, and the keys it lacks read
            // as null.
            Assert.Equal(new[] { "Two pages", "Tester", "PdfFiles", null, null, null },
                new[] { info.Title, info.Author, info.Producer, info.Creator, info.Subject, info.Keywords });
            // Frame 1's size comes after its rotation: 50 x 100 points at 144 dpi gives 100 x 200.
            Assert.Equal(new Size(100, 200), Decoder(144).GetImageInfo(PdfFiles.TwoPages(), 1).Size);
        }

        [Fact]
        public void TheProgressHandlerHearsTheReadStartAndEnd()
        {
            List<int> heard = new List<int>();
            Decoder(72).Read(PdfFiles.TwoPages(), (sender, e) => heard.Add(e.ProgressPercentage)).Dispose();
            // A single read reports exactly 0 and 100, with nothing in between.
            Assert.Equal(new[] { 0, 100 }, heard);
        }

        [Fact]
        public void ThePasswordOpensAnEncryptedDocument()
        {
            // At 72 dpi pixel y is 792 minus point y, so this samples point (200, 200) of the
            // 792-point-tall page.
            using (Stream stream = DocumentTests.Encrypted())
            using (AtalaImage image = Decoder(72, "user").Read(stream, null))
                AssertColor(Color.Blue, image.ToBitmap().GetPixel(200, 792 - 200));
            using (Stream stream = DocumentTests.Encrypted())
                Assert.Throws<WrongPasswordException>(() => Decoder(72, "wrong").Read(stream, null));
        }

        [Fact]
        public void ResolutionIsClampedToItsRange()
        {
            PdfDecoder decoder = Decoder(0);
            // The Resolution setter clamps its value: 0 rises to MINRESOLUTION and 5000 falls to
            // MAXRESOLUTION.
            Assert.Equal(PdfDecoder.MINRESOLUTION, decoder.Resolution);
            decoder.Resolution = 5000;
            Assert.Equal(PdfDecoder.MAXRESOLUTION, decoder.Resolution);
        }
    }
}

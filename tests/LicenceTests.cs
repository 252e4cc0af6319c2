/*
 * Checks that PdfDecoder and both Document constructors throw AtalasoftLicenseException when the
 * provider refuses, and that the message carries the provider's error string.
 */
using System.IO;
using Atalasoft.Licensing;
using Xunit;

namespace Atalasoft.Imaging.Codec.Pdf.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void DecoderAndDocumentRefuseWithoutALicence()
        {
            AtalasoftLicenseException decoder = Assert.Throws<AtalasoftLicenseException>(() => new PdfDecoder());
            Assert.Contains("always refuses", decoder.Message);
            Assert.Throws<AtalasoftLicenseException>(() => new Document(PdfFiles.TwoPages()));
            Assert.Throws<AtalasoftLicenseException>(() => new Document(new BinaryReader(PdfFiles.TwoPages()), null));
        }
    }
}

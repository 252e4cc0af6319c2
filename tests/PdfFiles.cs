using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Atalasoft.Imaging.Codec.Pdf.Tests
{
    /// <summary>Small PDF documents for the tests, written out with their cross-reference table.</summary>
    internal static class PdfFiles
    {
        /// <summary>Objects 1, 2, ... in order; object 1 is the catalog, the last the document's Info.</summary>
        public static MemoryStream Build(params string[] objects)
        {
            StringBuilder text = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(text.Length);
                text.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = text.Length;
            text.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                text.Append($"{offset:D10} 00000 n \n");
            text.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R /Info {objects.Length} 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return new MemoryStream(Encoding.ASCII.GetBytes(text.ToString()));
        }

        public static string Stream(string dictionary, string data)
        {
            return $"<< {dictionary} /Length {data.Length} >>\nstream\n{data}\nendstream";
        }

        /// <summary>
        /// Page 1: 200 x 100 points, its left half red, "Hi" in Helvetica at the top right.
        /// Page 2: 100 x 50 points turned by /Rotate 90, one 2 x 2 image filling it: red, green
        /// over blue, white.
        /// </summary>
        public static MemoryStream TwoPages()
        {
            return Build(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 5 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 100] /Contents 4 0 R /Resources << /Font << /F1 8 0 R >> >> >>",
                Stream("", "1 0 0 rg 0 0 100 100 re f BT /F1 12 Tf 160 80 Td (Hi) Tj ET"),
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 100 50] /Rotate 90 /Contents 6 0 R /Resources << /XObject << /Im1 7 0 R >> >> >>",
                Stream("", "q 100 0 0 50 0 0 cm /Im1 Do Q"),
                Stream("/Type /XObject /Subtype /Image /Width 2 /Height 2 /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /ASCIIHexDecode",
                    "FF000000FF000000FFFFFFFF>"),
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Title (Two pages) /Author (Tester) /Producer (PdfFiles) >>");
        }
    }
}

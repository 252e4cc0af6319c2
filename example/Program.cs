/*
 * Opens the PDF named by the first argument with a PdfDecoder and prints its page count,
 * first-page size, resolution, pixel format and metadata. It then renders the first page to the
 * PNG path given second. It returns 0 on success, 2 on a wrong argument count and 1 when the
 * licence is refused; any other exception leaves Main unhandled.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec.Pdf;
using Atalasoft.Licensing;

// The host's part: make a decoder, print what GetImageInfo returns, save the first page as a PNG.
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: PdfExample <input.pdf> <output.png>");
            return 2;
        }
        try
        {
            using (PdfDecoder decoder = new PdfDecoder())
            using (Stream stream = File.OpenRead(args[0]))
            {
                PdfImageInfo info = (PdfImageInfo)decoder.GetImageInfo(stream);
                Console.WriteLine("pages: {0}, first page: {1} x {2} pixels at {3} dpi, {4}",
                    info.FrameCount, info.Size.Width, info.Size.Height, info.Resolution.X, info.PixelFormat);
                Console.WriteLine("title: {0}, author: {1}, subject: {2}, keywords: {3}, creator: {4}, producer: {5}",
                    info.Title, info.Author, info.Subject, info.Keywords, info.Creator, info.Producer);
                // GetImageInfo has read from the stream, so it goes back to the start before Read
                // parses the document again.
                stream.Position = 0;
                using (AtalaImage image = decoder.Read(stream, null))
                    image.ToBitmap().Save(args[1], ImageFormat.Png);
                Console.WriteLine("saved the first page to {0}", args[1]);
            }
            return 0;
        }
        catch (AtalasoftLicenseException e)
        {
            Console.Error.WriteLine("licence refused: " + e.Message);
            return 1;
        }
    }
}

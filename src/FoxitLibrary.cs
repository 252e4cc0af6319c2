using System;
using System.IO;
using System.Text;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Atalasoft.Imaging;

namespace Atalasoft.Imaging.Codec.Pdf
{
    /// <summary>
    /// The native wrapper over the engine. Its member functions stand in Module as
    /// Module.X(FoxitLibrary* h, ...); the one instance comes from Get.
    /// </summary>
    internal unsafe struct FoxitLibrary
    {
        private static FoxitLibrary* s_library =
            Module.ConstructFoxitLibrary((FoxitLibrary*)Marshal.AllocHGlobal(sizeof(FoxitLibrary)));
        private static bool s_initialized;

        public static FoxitLibrary* Get()
        {
            return s_library;
        }

        /// <summary>
        /// Starts the engine the first time it is called, whichever static constructor calls it.
        /// </summary>
        public static void Initialize(FoxitLibrary* h)
        {
            lock (FoxitMonitor.Get())
            {
                if (!s_initialized)
                {
                    Module.FPDF_InitLibrary(null);
                    s_initialized = true;
                }
            }
        }

        /// <summary>
        /// Opens the document that the stream holds through the engine's stream callback. A wrong
        /// or missing password throws WrongPasswordException, anything else the engine can't open
        /// ImageException.
        /// </summary>
        public static StreamAdapter CreateStreamAdapter(FoxitLibrary* h, Stream stream, FPDF_FILEACCESS* streamInfo, string password)
        {
            StreamAdapter adapter = new StreamAdapter(stream, streamInfo);
            byte[] passwordBytes = password == null ? null : Encoding.UTF8.GetBytes(password + "\0");
            void* pdf;
            uint error;
            lock (FoxitMonitor.Get())
            {
                fixed (byte* p = passwordBytes)
                    pdf = Module.FPDF_LoadCustomDocument(streamInfo, (sbyte*)p);
                error = Module.FPDF_GetLastError();
            }
            if (pdf == null)
            {
                adapter.Dispose();
                if (error == 4)
                    throw new WrongPasswordException("The password of the PDF document is wrong or missing.");
                throw new ImageException("The stream does not hold a PDF document the engine can open (error " + error + ").");
            }
            adapter.SetPdf(pdf);
            return adapter;
        }

        /// <summary>
        /// Each image object of the page, its pixels copied into an AtalaImage, with the matrix that
        /// places it on the page.
        /// </summary>
        public static ExtractedImageInfo[] ExtractImages(FoxitLibrary* h, void* pdfPage)
        {
            System.Collections.ArrayList images = new System.Collections.ArrayList();
            lock (FoxitMonitor.Get())
            {
                int count = Module.FPDFPage_CountObjects(pdfPage);
                for (int i = 0; i < count; i++)
                {
                    void* pageObject = Module.FPDFPage_GetObject(pdfPage, i);
                    if (Module.FPDFPageObj_GetType(pageObject) != 3)
                        continue;
                    void* bitmap = Module.FPDFImageObj_GetBitmap(pageObject);
                    if (bitmap == null)
                        continue;
                    try
                    {
                        // Engine formats: 1 grey, 2 BGR, 3 BGRx, 4 BGRA.
                        int format = Module.FPDFBitmap_GetFormat(bitmap);
                        int bitsPerPixel = format == 1 ? 8 : format == 2 ? 24 : 32;
                        AtalaImage image = new AtalaImage(Module.FPDFBitmap_GetWidth(bitmap), Module.FPDFBitmap_GetHeight(bitmap),
                            Module.GetPixelFormat(h, bitsPerPixel));
                        int stride = Module.FPDFBitmap_GetStride(bitmap);
                        for (int y = 0; y < image.Height; y++)
                            Buffer.MemoryCopy((byte*)Module.FPDFBitmap_GetBuffer(bitmap) + y * stride,
                                (byte*)image.ImageData + y * image.RowStride, image.RowStride, image.Width * bitsPerPixel / 8);
                        float* m = stackalloc float[6];
                        Module.FPDFPageObj_GetMatrix(pageObject, m);
                        images.Add(new ExtractedImageInfo(image, new Matrix(m[0], m[1], m[2], m[3], m[4], m[5])));
                    }
                    finally
                    {
                        Module.FPDFBitmap_Destroy(bitmap);
                    }
                }
            }
            return (ExtractedImageInfo[])images.ToArray(typeof(ExtractedImageInfo));
        }
    }

    /// <summary>
    /// The engine's stream-document wrapper; Module.GetStreamLibrary() gives its one instance.
    /// </summary>
    internal struct FoxitStreamLibrary { }

    /// <summary>Holds the address of a bitmap handle slot (Module.ConstructBitmapGuard).</summary>
    internal struct BitmapGuard { }
}

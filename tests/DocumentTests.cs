using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Atalasoft.Imaging.Codec.Pdf.Tests
{
    public class DocumentTests
    {
        // Made by qpdf from a one-page PDF: user password "user", owner password "owner", 128-bit RC4.
        internal static Stream Encrypted()
        {
            return File.OpenRead(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", "encrypted.pdf"));
        }

        [Fact]
        public void WalksThePagesWithTheirSizesRotationAndKind()
        {
            using (Document doc = new Document(PdfFiles.TwoPages(), null, true))
            {
                Assert.Equal(2, doc.Pages.Count);
                Page first = doc.Pages[0], second = doc.Pages[1];
                // Width and Height are in points, taken from the MediaBox.
                Assert.Equal(new[] { 200.0, 100.0 }, new[] { first.Width, first.Height });
                // Page 2's MediaBox is 100 x 50, but its /Rotate 90 swaps the size to 50 x 100.
                Assert.Equal(new[] { 50.0, 100.0 }, new[] { second.Width, second.Height });
                Assert.Equal(0, first.Rotate);
                // Rotate counts quarter turns, so /Rotate 90 reads as 1.
                Assert.Equal(1, second.Rotate);
                Assert.False(first.SingleImageOnly);
                // Page 2's content is one image and nothing else; page 1 has a fill and text.
                Assert.True(second.SingleImageOnly);
                Assert.True(doc.Pages.Contains(second));
                Assert.Equal(1, doc.Pages.IndexOf(second));
            }
        }

        [Fact]
        public void DisposeClosesTheLoadedPages()
        {
            Document doc = new Document(PdfFiles.TwoPages(), null, true);
            Page first = doc.Pages[0];
            Assert.True(first.IsLoaded);
            doc.Dispose();
            // Disposing the document also unloads pages that were fetched from it earlier.
            Assert.False(first.IsLoaded);
        }

        [Fact]
        public unsafe void PageSizeAndCloseWaitWhileAnotherThreadHoldsTheEngine()
        {
            Document doc = new Document(PdfFiles.TwoPages(), null, true);
            // Opens page 0 through the engine directly, bypassing Page, so that a bare engine call
            // can be checked against the lock.
            IntPtr page = (IntPtr)Module.LoadPage(FoxitLibrary.Get(), doc.Pages.GetPdf(), 0);
            ManualResetEventSlim started = new ManualResetEventSlim();
            Task<double> width;
            // While this thread holds the monitor, the task must still be unfinished after 500 ms
            // and complete once the lock is released. That shows GetPageWidth waits on the same
            // lock.
            lock (FoxitMonitor.Get())
            {
                width = Task.Run(() => { started.Set(); return Module.GetPageWidth(FoxitLibrary.Get(), (void*)page); });
                started.Wait();
                Assert.False(width.Wait(500));
            }
            Assert.Equal(200.0, width.Result);
            Module.ClosePage(FoxitLibrary.Get(), (void*)page);
            started.Reset();
            Task close;
            // The same check for Document.Dispose, which must wait for the monitor before it
            // closes the document.
            lock (FoxitMonitor.Get())
            {
                close = Task.Run(() => { started.Set(); doc.Dispose(); });
                started.Wait();
                Assert.False(close.Wait(500));
            }
            close.Wait();
        }

        [Fact]
        public void CopyToPutsEveryPageFromTheIndexOn()
        {
            using (Document doc = new Document(PdfFiles.TwoPages(), null, true))
            {
                Page[] pages = new Page[3];
                doc.Pages.CopyTo(pages, 1);
                // CopyTo leaves the slots before the index untouched, here null.
                Assert.Equal(new[] { null, doc.Pages[0], doc.Pages[1] }, pages);
            }
        }

        [Fact]
        public void AnEncryptedDocumentOpensOnlyWithItsPassword()
        {
            using (Stream stream = Encrypted())
            using (Document doc = new Document(stream, "user", true))
                Assert.Equal(612.0, doc.Pages[0].Width);
            // A wrong password and no password both give WrongPasswordException, which
            // CreateStreamAdapter throws for the engine's error 4.
            using (Stream stream = Encrypted())
                Assert.Throws<WrongPasswordException>(() => new Document(stream, "wrong", true));
            using (Stream stream = Encrypted())
                Assert.Throws<WrongPasswordException>(() => new Document(stream, null, true));
        }

        [Fact]
        public void BytesThatAreNoPdfThrowImageException()
        {
            Stream text = new MemoryStream(Encoding.ASCII.GetBytes("This is a plain text file, not a PDF document.\n"));
            // Bytes the engine cannot parse give the plain ImageException, not
            // WrongPasswordException.
            Assert.Throws<ImageException>(() => new Document(text, null, true));
        }
    }
}

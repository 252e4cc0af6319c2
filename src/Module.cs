/*
 * Connects managed code to a native PDF engine and supplies helpers for std string, vector, locale
 * and exception objects, which work on raw memory at fixed byte offsets. Page rendering starts in
 * RenderPage. It takes the shared monitor, loads the page and has RenderLoadedPage size it in
 * pixels at 72 units per inch. RenderLoadedPage then lays an engine bitmap over a new 24-bit
 * image's pixels, fills and renders into it, and RenderPage closes the page. CloseDocument,
 * LoadPage, ClosePage, GetPageCount and the page-size wrappers forward to the one stream-library
 * object held in a static field, and each engine call they make runs inside that same reentrant
 * monitor. Strings keep a 16-byte inline buffer or a heap pointer at offset 4, the length at 20
 * and the capacity at 24, where capacity 15 marks the inline form. Vectors keep first, last and
 * end pointers at 4, 8 and 12 over 4-byte elements.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module
{
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void delete(void* pointer);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* memmove(void* destination, void* source, uint count);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void DestroyLockit(std._Lockit* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [SpecialName]
    public static unsafe extern std._Lockit* ConstructLockit(std._Lockit* p0, int p1);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* @new(uint size);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void ThrowLengthError(std._String_base* h);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __CxxDetectRethrow(void* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void ThrowOutOfRange(std._String_base* h);

    /// <summary>
    /// FPDFBitmap_Destroy releases an engine bitmap handle. RenderLoadedPage calls it once drawing
    /// into the image's memory is finished.
    /// </summary>
    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FPDFBitmap_Destroy(void* bitmap);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void FPDF_DestroyLibrary();

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void ReportError(int p0, sbyte* p1);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint FPDF_GetLastError();

    /// <summary>
    /// Makes an engine bitmap of the width and height in the format over the caller's pixels at
    /// buffer, stride bytes a row, and puts it in *bitmap.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool CreateBitmap(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void** bitmap, int width, int height, int format, void* buffer, int stride)
    {
        *bitmap = FPDFBitmap_CreateEx(width, height, format, buffer, stride);
        // Success is judged only by the returned handle, because the engine gives null when it
        // cannot make the bitmap. *bitmap is written either way, so after a failure it holds null.
        // The library handle h is not read.
        return *bitmap != null;
    }

    /// <summary>
    /// Draws the page into the bitmap in *bitmap, the page's top left corner at (x, y) and its
    /// size width x height pixels, with the engine's render flags. What lies outside the page's
    /// crop box is drawn too, as far as the bitmap reaches.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool RenderToBitmap(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdfPage, void** bitmap, int x, int y, int width, int height, int flags)
    {
        // The matrix is {a, b, c, d, e, f}: horizontal scale, two zero skews, vertical scale, then
        // the x and y offset. Each scale is target pixels per page unit. For example, a
        // 612-unit-wide page drawn 1275 pixels wide gives 1275 / 612 = 2.083. The int width is
        // divided by a double, so nothing is truncated. Both size queries take and release the
        // shared lock again.
        float* matrix = stackalloc float[] { (float)(width / GetPageWidth(h, pdfPage)), 0, 0, (float)(height / GetPageHeight(h, pdfPage)), x, y };
        // The clip rectangle is read from the bitmap itself, (0, 0) to its width and height, so
        // drawing is cut off only at the bitmap's edges.
        float* clipping = stackalloc float[] { 0, 0, FPDFBitmap_GetWidth(*bitmap), FPDFBitmap_GetHeight(*bitmap) };
        FPDF_RenderPageBitmapWithMatrix(*bitmap, pdfPage, matrix, clipping, flags);
        // The render call returns nothing. This result therefore only says that *bitmap was
        // non-null, not that any drawing happened.
        return *bitmap != null;
    }

    /// <summary>
    /// FPDF_GetPageBox and FPDF_IsSingleImagePage are looked up in the fpdf_stubs library rather
    /// than in pdfium. IsSingleImagePage treats any nonzero result of the latter as true.
    /// </summary>
    [DllImport("fpdf_stubs")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FPDF_GetPageBox(void* page, sbyte* boxName, float* left, float* bottom, float* right, float* top);

    [DllImport("fpdf_stubs")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDF_IsSingleImagePage(void* page);

    /// <summary>
    /// EntryPoint binds this managed name to the engine export FPDFPage_GetRotation, so
    /// GetPageRotation calls it under the name FPDF_GetPageRotate.
    /// </summary>
    [DllImport("pdfium", EntryPoint = "FPDFPage_GetRotation")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDF_GetPageRotate(void* page);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FPDF_FreeMemory(void* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FPDF_GetNextImage(void* p0, void** p1, tagBITMAPINFO** p2, int* p3, void** p4, int* p5, float* p6);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* FPDF_GetImageStartPos(void* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDF_GetPageColorType(void* p0);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FPDF_ClosePage(void* page);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* FPDF_LoadPage(void* document, int pageIndex);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FreeBuffer(void* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* AllocateBuffer(uint p0);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern uint FPDF_GetMetaText(void* document, sbyte* tag, void* buffer, uint length);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ReportOutOfMemory();

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int _DllMainCRTStartup(void* p0, uint p1, void* p2);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int InterlockedExchange(int* p0, int p1);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetCurrentThreadId();

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FPDF_UnlockDLL(sbyte* p0, sbyte* p1);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FPDF_InitLibrary(void* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern HINSTANCE__* GetModuleHandleA(sbyte* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FPDF_CloseDocument(void* document);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDF_GetPageCount(void* document);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern double FPDF_GetPageWidth(void* page);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern double FPDF_GetPageHeight(void* page);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* FPDF_LoadCustomDocument(FPDF_FILEACCESS* fileAccess, sbyte* password);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void InitializeRuntime();

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern uint strlen(sbyte* text);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int DeleteDC(HDC__* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int GetDeviceCaps(HDC__* p0, int p1);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern HDC__* CreateDCA(sbyte* p0, sbyte* p1, sbyte* p2, _devicemodeA* p3);

    /// <summary>
    /// firstScan and stride describe pixel memory owned by the caller. RenderLoadedPage passes an
    /// image's own buffer and row stride here, so the engine draws straight into that image.
    /// </summary>
    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* FPDFBitmap_CreateEx(int width, int height, int format, void* firstScan, int stride);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDFBitmap_FillRect(void* bitmap, int left, int top, int width, int height, uint color);

    /// <summary>
    /// matrix points at six floats and clipping at four. RenderToBitmap builds both on the stack,
    /// and they only live for the length of that call.
    /// </summary>
    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void FPDF_RenderPageBitmapWithMatrix(void* bitmap, void* page, float* matrix, float* clipping, int flags);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDFBitmap_GetFormat(void* bitmap);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDFBitmap_GetWidth(void* bitmap);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDFBitmap_GetHeight(void* bitmap);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDFBitmap_GetStride(void* bitmap);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* FPDFBitmap_GetBuffer(void* bitmap);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDFPage_CountObjects(void* page);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* FPDFPage_GetObject(void* page, int index);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDFPageObj_GetType(void* pageObject);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* FPDFImageObj_GetBitmap(void* imageObject);

    [DllImport("pdfium")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int FPDFPageObj_GetMatrix(void* pageObject, float* matrix);

    public static unsafe sbyte* What(std.exception* h)
    {
        // The message pointer is read from the 4-byte slot at offset 4 of the exception object and
        // returned unchanged. The first slot is skipped.
        return (sbyte*)*(int*)(((byte*)h) + 4);
    }

    /// <summary>
    /// Nothing is released here, and the message pointer that What returns is left as it is.
    /// </summary>
    public static unsafe void DestroyException(std.exception* h)
    {
    }

    public static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    public static unsafe sbyte* MoveChars(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        // memmove returns its destination, which is passed back as the result. memmove also copies
        // correctly when source and target overlap, and AssignString relies on that when a string
        // is assigned from part of itself.
        return (sbyte*)memmove(_First1, _First2, _Count);
    }

    [SpecialName]
    public static unsafe std.allocator* CopyAllocator(std.allocator* h, std.allocator* _Right)
    {
        // Allocators here hold no state, so copying one only hands back h. The other allocator and
        // string-value constructors that return h unchanged work the same way.
        return h;
    }

    /// <summary>
    /// The 4-byte value moves from _Right to h, and _Right is then zeroed. Afterwards only h holds
    /// it, and _Right is left empty.
    /// </summary>
    [SpecialName]
    public static unsafe std._Timevec* ConstructTimevec(std._Timevec* h, std._Timevec* _Right)
    {
        *(int*)h = *(int*)_Right;
        *(int*)_Right = 0;
        return h;
    }

    /// <summary>
    /// Assignment moves the value just as ConstructTimevec does: h takes _Right's slot and _Right
    /// is set to zero.
    /// </summary>
    public static unsafe std._Timevec* AssignTimevec(std._Timevec* h, std._Timevec* _Right)
    {
        *(int*)h = *(int*)_Right;
        *(int*)_Right = 0;
        return h;
    }

    /// <summary>
    /// The target receives the same pointer-sized value as the source, and that value is then
    /// passed to AddLocaleReference.
    /// </summary>
    [SpecialName]
    public static unsafe std.locale* ConstructLocale(std.locale* h, std.locale* _Right)
    {
        // A locale's implementation pointer sits in its first 4-byte slot. Copying that pointer
        // into a second locale needs the reference taken below, so that the count covers both
        // objects.
        int implementation = *(int*)_Right;

        *(int*)h = implementation;
        AddLocaleReference(implementation);
        return h;
    }

    /// <summary>
    /// The empty inline state (capacity 15, length 0, a zero first byte) is written before the
    /// copy. AssignString may call Tidy, and this state makes Tidy see a string with no heap block,
    /// so it frees nothing.
    /// </summary>
    [SpecialName]
    public static unsafe std.basic_string* ConstructString(std.basic_string* h, std.basic_string* _Right)
    {
        *(int*)(((byte*)h) + 24) = 15;
        *(int*)(((byte*)h) + 20) = 0;
        *(sbyte*)(((byte*)h) + 4) = 0;
        // Passing uint.MaxValue as the count copies all of _Right from offset 0, because
        // AssignString caps the count at the number of characters left.
        AssignString(h, _Right, 0, uint.MaxValue);
        return h;
    }

    public static unsafe uint Size(std.basic_string* h)
    {
        // The length at offset 20 counts characters without the terminating zero that AssignString
        // writes after them.
        return (uint)*(int*)(((byte*)h) + 20);
    }

    public static unsafe sbyte* CStr(std.basic_string* h)
    {
        int buffer;

        // A capacity of 16 or more means the characters live in a heap block whose address is
        // stored at offset 4. Below 16 they sit in the inline buffer that begins at offset 4
        // itself. Right after ConstructString the capacity is 15, so the result is h + 4.
        if (16 <= (uint)*(int*)(((byte*)h) + 24))
        {
            buffer = *(int*)(((byte*)h) + 4);
        }
        else
        {
            buffer = (int)h + 4;
        }
        return (sbyte*)buffer;
    }

    [SpecialName]
    public static unsafe std._String_val* ConstructStringValue(std._String_val* h, std.char_allocator* _Al)
    {
        return h;
    }

    [SpecialName]
    public static unsafe std.char_allocator* ConstructCharAllocator(std.char_allocator* h, std.char_allocator* _Right)
    {
        return h;
    }

    /// <summary>
    /// Data applies the same rule as CStr: the heap pointer when the capacity is at least 16, else
    /// the inline buffer at h + 4.
    /// </summary>
    public static unsafe sbyte* Data(std.basic_string* h)
    {
        int buffer;

        if (16 <= (uint)*(int*)(((byte*)h) + 24))
        {
            buffer = *(int*)(((byte*)h) + 4);
        }
        else
        {
            buffer = (int)h + 4;
        }
        return (sbyte*)buffer;
    }

    public static unsafe void DeallocateChars(std.char_allocator* h, sbyte* _Ptr, uint _Count)
    {
        // Freeing the block needs only the pointer, so _Count is not used.
        delete(_Ptr);
    }

    public static unsafe uint MaxSize(std.basic_string* h)
    {
        return uint.MaxValue - 1;
    }

    public static unsafe sbyte* AllocateChars(std.char_allocator* h, uint _Count)
    {
        // The block is exactly _Count bytes. A caller that needs room for a terminating zero must
        // ask for it, as AssignString does with _Count + 1.
        return (sbyte*)@new(_Count);
    }

    public static unsafe uint CharAllocatorMaxSize(std.char_allocator* h)
    {
        return uint.MaxValue;
    }

    public static unsafe sbyte* AllocateCharArray(uint _Count, sbyte* _Tag)
    {
        // _Tag only selects this overload and is never read.
        return (sbyte*)@new(_Count);
    }

    /// <summary>
    /// The guard stores the address of the caller's bitmap slot, not the bitmap handle. Its value
    /// is therefore tied to that slot rather than to one particular handle.
    /// </summary>
    [SpecialName]
    public static unsafe Atalasoft.Imaging.Codec.Pdf.BitmapGuard* ConstructBitmapGuard(Atalasoft.Imaging.Codec.Pdf.BitmapGuard* h, void** bm)
    {
        *(int*)h = (int)bm;
        return h;
    }

    [SpecialName]
    public static unsafe Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* ConstructFoxitLibrary(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h)
    {
        return h;
    }

    public static unsafe void DestroyFoxitLibrary(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h)
    {
        // FPDF_DestroyLibrary takes no handle, so destroying this wrapper shuts down the whole
        // engine. The stream-library destructor does the same.
        FPDF_DestroyLibrary();
    }

    /// <summary>
    /// The handle h is not used. The call goes through the stream-library wrapper obtained from
    /// GetStreamLibrary(), which takes the shared lock.
    /// </summary>
    public static unsafe void CloseDocument(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdf)
    {
        StreamCloseDocument(GetStreamLibrary(), pdf);
    }

    public static unsafe void* LoadPage(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdf, int frameIndex)
    {
        // h is ignored. The page is loaded under the shared lock, and the result may be null.
        return StreamLoadPage(GetStreamLibrary(), pdf, frameIndex);
    }

    public static unsafe void ClosePage(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdfPage)
    {
        StreamClosePage(GetStreamLibrary(), pdfPage);
    }

    public static unsafe int GetPageCount(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdf)
    {
        return StreamGetPageCount(GetStreamLibrary(), pdf);
    }

    public static unsafe double GetPageWidth(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdfPage)
    {
        // The width is in page units, the value the pixel conversions below divide by 72.
        return StreamGetPageWidth(GetStreamLibrary(), pdfPage);
    }

    public static unsafe double GetPageHeight(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdfPage)
    {
        return StreamGetPageHeight(GetStreamLibrary(), pdfPage);
    }

    public static int ToPixels(double coord, int resolution)
    {
        // Page units are taken as 1/72 inch, so 612 at 150 dpi gives 150 * 612 / 72 = 1275. The
        // cast truncates toward zero: 100 at 96 dpi is 133.33, which becomes 133.
        return (int)((resolution * coord) * (1.0 / 72));
    }

    public static unsafe void BoundsToPixels(System.Drawing.RectangleF bounds, int resolution, int* x, int* y, int* w, int* h)
    {
        // Each field is converted on its own, so x + w can fall a pixel short of the converted
        // right edge. At 100 dpi, left 10 and width 10 give 13 and 13, but the right edge 20 gives
        // 27.
        double r = resolution;

        *x = (int)((bounds.Left * r) * (1.0 / 72));
        *y = (int)((bounds.Top * r) * (1.0 / 72));
        *w = (int)((bounds.Width * r) * (1.0 / 72));
        *h = (int)((bounds.Height * r) * (1.0 / 72));
    }

    public static unsafe void GetPageSizeInPixels(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdfPage, int resolution, int* pixelWidth, int* pixelHeight)
    {
        double height, width;

        // Each size query goes through the stream library and takes the shared lock by itself.
        // When RenderLoadedPage calls this while RenderPage holds that lock, the same thread
        // reenters the monitor instead of blocking.
        width = StreamGetPageWidth(GetStreamLibrary(), pdfPage);
        height = StreamGetPageHeight(GetStreamLibrary(), pdfPage);
        // A 612 by 792 page at 150 dpi comes out at 1275 by 1650 pixels, each value truncated as
        // in ToPixels.
        double res = resolution;

        *pixelWidth = (int)((res * width) * (1.0 / 72));
        *pixelHeight = (int)((res * height) * (1.0 / 72));
    }

    public static unsafe Atalasoft.Imaging.IxvedexImage RenderPage(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdf, int frameIndex, System.Drawing.Drawing2D.SmoothingMode smoothingMode, int resolution)
    {
        // The lock is taken before the page is loaded and held until the page is closed. Other
        // users of the shared monitor wait until then.
        System.Threading.Monitor.Enter(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        try
        {
            // The engine is called directly here; the lock taken above already covers this call.
            void* pdfPage = FPDF_LoadPage(pdf, frameIndex);

            if (pdfPage != null)
            {
                // The page is closed only after the image has been built from it, or building it
                // has thrown, and the image is returned afterwards.
                try
                {
                    return RenderLoadedPage(h, pdfPage, smoothingMode, resolution);
                }
                finally
                {
                    FPDF_ClosePage(pdfPage);
                }
            }
            // A page that fails to load gives null rather than an exception, so callers must check
            // the result.
            return null;
        }
        finally
        {
            // Exit runs on every path, including when rendering throws, and matches the single
            // Enter above.
            System.Threading.Monitor.Exit(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool IsSingleImagePage(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdfPage)
    {
        // IsSingleImagePage and GetPageRotation lock only around their one engine call. The page
        // handle must come from a page that was loaded earlier and not yet closed.
        System.Threading.Monitor.Enter(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        try
        {
            return 0 != FPDF_IsSingleImagePage(pdfPage);
        }
        finally
        {
            System.Threading.Monitor.Exit(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        }
    }

    public static unsafe int GetPageRotation(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdfPage)
    {
        System.Threading.Monitor.Enter(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        try
        {
            return FPDF_GetPageRotate(pdfPage);
        }
        finally
        {
            System.Threading.Monitor.Exit(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        }
    }

    public static unsafe Atalasoft.Imaging.PixelFormat GetPixelFormat(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, int bitsPerPixel)
    {
        // Only these five depths are accepted, and any other value, such as 2 or 16, ends in
        // IncompatiblePixelFormatException. RenderLoadedPage always asks for 24 and so gets
        // Pixel24bppBgr.
        switch (bitsPerPixel)
        {
            case 1:
                return Atalasoft.Imaging.PixelFormat.Pixel1bppIndexed;
            case 4:
                return Atalasoft.Imaging.PixelFormat.Pixel4bppIndexed;
            case 8:
                return Atalasoft.Imaging.PixelFormat.Pixel8bppIndexed;
            case 24:
                return Atalasoft.Imaging.PixelFormat.Pixel24bppBgr;
            case 32:
                return Atalasoft.Imaging.PixelFormat.Pixel32bppBgr;
        }
        throw new Atalasoft.Imaging.IncompatiblePixelFormatException();
    }

    public static unsafe void Tidy(std.basic_string* h)
    {
        // A heap block exists only when the capacity is 16 or more, so an inline string frees
        // nothing. Afterwards the string is empty and inline again, with capacity 15.
        if (16 <= (uint)*(int*)(((byte*)h) + 24))
        {
            delete((void*)*(int*)(((byte*)h) + 4));
        }
        *(int*)(((byte*)h) + 24) = 15;
        *(int*)(((byte*)h) + 20) = 0;
        *(sbyte*)(((byte*)h) + 4) = 0;
    }

    /// <summary>
    /// MyPtr uses the same rule as CStr and Data. AssignString and Append use it to reach the
    /// characters they overwrite or read.
    /// </summary>
    public static unsafe sbyte* MyPtr(std.basic_string* h)
    {
        int buffer;

        if (16 <= (uint)*(int*)(((byte*)h) + 24))
        {
            buffer = *(int*)(((byte*)h) + 4);
        }
        else
        {
            buffer = (int)h + 4;
        }
        return (sbyte*)buffer;
    }

    [SpecialName]
    public static unsafe Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* ConstructFoxitStreamLibrary(Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* h)
    {
        return h;
    }

    public static unsafe void DestroyFoxitStreamLibrary(Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* h)
    {
        FPDF_DestroyLibrary();
    }

    public static unsafe void StreamCloseDocument(Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* h, void* pdf)
    {
        // Each Stream wrapper has this shape: enter the shared monitor, make one engine call, and
        // exit in finally. An exception from the engine call therefore does not leave the lock
        // held.
        System.Threading.Monitor.Enter(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        try
        {
            FPDF_CloseDocument(pdf);
        }
        finally
        {
            System.Threading.Monitor.Exit(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        }
    }

    public static unsafe void* StreamLoadPage(Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* h, void* pdf, int frameIndex)
    {
        System.Threading.Monitor.Enter(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        try
        {
            return FPDF_LoadPage(pdf, frameIndex);
        }
        finally
        {
            System.Threading.Monitor.Exit(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        }
    }

    public static unsafe void StreamClosePage(Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* h, void* pdfPage)
    {
        System.Threading.Monitor.Enter(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        try
        {
            FPDF_ClosePage(pdfPage);
        }
        finally
        {
            System.Threading.Monitor.Exit(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        }
    }

    public static unsafe int StreamGetPageCount(Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* h, void* pdf)
    {
        System.Threading.Monitor.Enter(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        try
        {
            return FPDF_GetPageCount(pdf);
        }
        finally
        {
            System.Threading.Monitor.Exit(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        }
    }

    public static unsafe double StreamGetPageWidth(Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* h, void* pdfPage)
    {
        System.Threading.Monitor.Enter(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        try
        {
            return FPDF_GetPageWidth(pdfPage);
        }
        finally
        {
            System.Threading.Monitor.Exit(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        }
    }

    public static unsafe double StreamGetPageHeight(Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* h, void* pdfPage)
    {
        System.Threading.Monitor.Enter(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        try
        {
            return FPDF_GetPageHeight(pdfPage);
        }
        finally
        {
            System.Threading.Monitor.Exit(Atalasoft.Imaging.Codec.Pdf.FoxitMonitor.Get());
        }
    }

    /// <summary>
    /// Default construction leaves the empty inline form that Tidy and the capacity checks expect:
    /// capacity 15, length 0 and a zero in the first inline byte.
    /// </summary>
    [SpecialName]
    public static unsafe std.basic_string* ConstructString(std.basic_string* h)
    {
        *(int*)(((byte*)h) + 24) = 15;
        *(int*)(((byte*)h) + 20) = 0;
        *(sbyte*)(((byte*)h) + 4) = 0;
        return h;
    }

    public static unsafe std.basic_string* Append(std.basic_string* h, sbyte _Ch)
    {
        // One character is appended through the counted overload, which copies the whole string
        // each time it is called.
        return Append(h, 1, _Ch);
    }

    [SpecialName]
    public static unsafe std.char_allocator* ConstructCharAllocator(std.char_allocator* h)
    {
        return h;
    }

    public static unsafe uint StringLength(sbyte* _First)
    {
        return strlen(_First);
    }

    public static unsafe sbyte* LogicErrorWhat(std.logic_error* h)
    {
        // A logic_error keeps its message as a string object starting at offset 8. The text is
        // found with the same inline-or-heap rule as CStr.
        return CStr((std.basic_string*)(((byte*)h) + 8));
    }

    public static unsafe void* DeleteVector(std.vector* h, uint flags)
    {
        // first, at offset 4, is zero for a vector that never allocated, and then nothing is
        // freed.
        uint first = (uint)*(int*)(((byte*)h) + 4);
        if (first != 0)
        {
            delete((void*)first);
        }
        *(int*)(((byte*)h) + 4) = 0;
        *(int*)(((byte*)h) + 8) = 0;
        *(int*)(((byte*)h) + 12) = 0;
        // Bit 1 of flags asks for the vector object itself to be freed as well. With flags 0, only
        // its element storage is released and the now empty vector stays usable.
        if ((flags & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    public static unsafe void DestroyVector(std.vector* h)
    {
        // This does the same release as DeleteVector without freeing h. Zeroing all three pointers
        // makes VectorSize report 0 afterwards.
        uint first = (uint)*(int*)(((byte*)h) + 4);
        if (first != 0)
        {
            delete((void*)first);
        }
        *(int*)(((byte*)h) + 4) = 0;
        *(int*)(((byte*)h) + 8) = 0;
        *(int*)(((byte*)h) + 12) = 0;
    }

    public static unsafe uint VectorSize(std.vector* h)
    {
        uint first = (uint)*(int*)(((byte*)h) + 4);
        int size;

        if (first == 0)
        {
            size = 0;
        }
        else
        {
            // The size is the byte distance from first to last divided by 4, one per element. For
            // example, first 0x1000 and last 0x100C give 12 bytes, which is 3 elements.
            size = (int)((int)(*(int*)(((byte*)h) + 8) - first) >> 2);
        }
        return (uint)size;
    }

    public static unsafe std.basic_string* AssignString(std.basic_string* h, sbyte* _Ptr)
    {
        // strlen stops at the first zero byte, so only the characters before it are assigned.
        return AssignString(h, _Ptr, strlen(_Ptr));
    }

    /// <summary>
    /// The iterator is a single 4-byte slot holding an element address, here the vector's first
    /// pointer.
    /// </summary>
    public static unsafe std.vector.iterator* Begin(std.vector* h, std.vector.iterator* _Iter)
    {
        *(int*)_Iter = *(int*)(((byte*)h) + 4);
        return _Iter;
    }

    public static unsafe void TidyVector(std.vector* h)
    {
        // TidyVector releases storage exactly as DestroyVector does and leaves the same empty
        // state.
        uint first = (uint)*(int*)(((byte*)h) + 4);
        if (first != 0)
        {
            delete((void*)first);
        }
        *(int*)(((byte*)h) + 4) = 0;
        *(int*)(((byte*)h) + 8) = 0;
        *(int*)(((byte*)h) + 12) = 0;
    }

    [SpecialName]
    public static unsafe std._Vector_val* ConstructVectorValue(std._Vector_val* h, std.pointer_allocator* _Al)
    {
        return h;
    }

    [SpecialName]
    public static unsafe std.pointer_allocator* ConstructPointerAllocator(std.pointer_allocator* h)
    {
        return h;
    }

    public static unsafe void** Dereference(std.vector.iterator* h)
    {
        // The iterator's slot already holds the element's address, so dereferencing only
        // reinterprets that value as a pointer to the element.
        return (void**)(*(int*)h);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool Buy(std.vector* h, uint _Capacity)
    {
        *(int*)(((byte*)h) + 4) = 0;
        *(int*)(((byte*)h) + 8) = 0;
        *(int*)(((byte*)h) + 12) = 0;
        // The three pointers are zeroed first, so a zero capacity leaves an empty vector and
        // allocates nothing.
        if (_Capacity == 0)
        {
            return false;
        }
        else
        {
            // 1073741823 is the largest count whose size in bytes, count * 4 = 4294967292, still
            // fits in a uint. Larger counts are passed to ThrowVectorLengthError before anything
            // is allocated.
            if (1073741823U < _Capacity)
            {
                ThrowVectorLengthError(h);
            }
            uint bytes;
            int first;

            // Each element takes 4 bytes. Capacity 3 gives 12 bytes, with first and last both at
            // the new block and end 12 bytes past it, so the vector is empty but can hold 3.
            bytes = _Capacity * 4;
            first = (int)@new(bytes);
            *(int*)(((byte*)h) + 4) = first;
            *(int*)(((byte*)h) + 8) = first;
            *(int*)(((byte*)h) + 12) = (int)(bytes + first);
            return true;
        }
    }

    /// <summary>
    /// Pointer elements need no clean-up, so destroying a range does nothing. Both DestroyRange
    /// overloads behave the same way.
    /// </summary>
    public static unsafe void Destroy(std.vector* h, void** _First, void** _Last)
    {
    }

    public static unsafe void** FillElements(std.vector* h, void** _Ptr, uint _Count, void** _Val)
    {
        UninitializedFill(_Ptr, _Count, _Val, (std.pointer_allocator*)h, default(std._Scalar_ptr_iterator_tag));
        // The returned pointer is one past the last element filled.
        return _Ptr + _Count;
    }

    [SpecialName]
    public static unsafe std.pointer_allocator* ConstructPointerAllocator(std.pointer_allocator* h, std.pointer_allocator* _Right)
    {
        return h;
    }

    public static unsafe void DeallocatePointers(std.pointer_allocator* h, void** _Ptr, uint _Count)
    {
        delete(_Ptr);
    }

    [SpecialName]
    public static unsafe std.vector.iterator* ConstructIterator(std.vector.iterator* h, void** _Ptr)
    {
        *(int*)h = (int)_Ptr;
        return h;
    }

    /// <summary>
    /// _Off counts elements and is turned into bytes by shifting left by 2. An offset of 3 moves 12
    /// bytes, and -1 moves back 4.
    /// </summary>
    public static unsafe std.vector.iterator* Advance(std.vector.iterator* h, int _Off)
    {
        *(int*)h = (*(int*)h) + (_Off << 2);
        return h;
    }

    public static unsafe void** DereferenceConst(std.vector.const_iterator* h)
    {
        return (void**)(*(int*)h);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool Inside(std.basic_string* h, sbyte* _Ptr)
    {
        std.basic_string* _Mybuf;
        int first;
        // The range tested is begin up to, but not including, begin + length. For an inline string
        // of length 5 at h + 4, h + 4 through h + 8 are inside and h + 9 is not, so the
        // terminating zero counts as outside. Both comparisons are unsigned.
        uint capacity = (uint)*(int*)(((byte*)h) + 24);
        if (16 <= capacity)
        {
            _Mybuf = (std.basic_string*)(((byte*)h) + 4);
            first = *(int*)_Mybuf;
        }
        else
        {
            _Mybuf = (std.basic_string*)(((byte*)h) + 4);
            first = (int)_Mybuf;
        }
        if ((nuint)_Ptr >= (uint)first)
        {
            int begin;
            if (16 <= capacity)
            {
                begin = *(int*)_Mybuf;
            }
            else
            {
                begin = (int)_Mybuf;
            }
            return (uint)(*(int*)(((byte*)h) + 20) + begin) > (nuint)_Ptr;
        }
        return false;
    }

    public static unsafe uint VectorMaxSize(std.vector* h)
    {
        // This is the same limit Buy checks before allocating, and PointerAllocatorMaxSize returns
        // the same value.
        return 1073741823;
    }

    public static unsafe void** AllocatePointers(std.pointer_allocator* h, uint _Count)
    {
        // The shift turns the count into bytes with no check, so counts above 1073741823 wrap:
        // 1073741824 becomes 0. The count must stay within VectorMaxSize.
        return (void**)@new(_Count << 2);
    }

    [SpecialName]
    public static unsafe std.vector.const_iterator* ConstructConstIterator(std.vector.const_iterator* h, void** _Ptr)
    {
        *(int*)h = (int)_Ptr;
        return h;
    }

    [SpecialName]
    public static unsafe std.basic_string* ConstructString(std.basic_string* h, sbyte* _Ptr)
    {
        *(int*)(((byte*)h) + 24) = 15;
        *(int*)(((byte*)h) + 20) = 0;
        *(sbyte*)(((byte*)h) + 4) = 0;
        // As in the copy constructor, the empty inline state is set up first, so the Tidy inside
        // AssignString has nothing to free.
        AssignString(h, _Ptr, strlen(_Ptr));
        return h;
    }

    public static unsafe uint PointerAllocatorMaxSize(std.pointer_allocator* h)
    {
        return 1073741823;
    }

    public static unsafe void DestroyRange(void** _First, void** _Last, std.pointer_allocator* _Al)
    {
    }

    public static unsafe void UninitializedFill(void** _First, uint _Count, void** _Val, std.pointer_allocator* _Al)
    {
        // The default tag selects the scalar-pointer overload, which copies the value into each
        // slot in turn.
        UninitializedFill(_First, _Count, _Val, _Al, default(std._Scalar_ptr_iterator_tag));
    }

    public static unsafe void** AllocatePointerArray(uint _Count, void** _Tag)
    {
        return (void**)@new(_Count << 2);
    }

    public static unsafe std._Scalar_ptr_iterator_tag PointerCategory(void** _First, void** _Last)
    {
        // The returned tag carries no data. It only selects the overloads that take a
        // _Scalar_ptr_iterator_tag.
        return default(std._Scalar_ptr_iterator_tag);
    }

    public static unsafe void DestroyRange(void** _First, void** _Last, std.pointer_allocator* _Al, std._Scalar_ptr_iterator_tag _Category)
    {
    }

    public static unsafe void UninitializedFill(void** _First, uint _Count, void** _Val, std.pointer_allocator* _Al, std._Scalar_ptr_iterator_tag _Category)
    {
        // A zero count writes nothing. Otherwise each 4-byte slot receives the same pointer value
        // from *_Val, so _Count 3 fills 12 bytes from _First. The target is treated as raw memory,
        // and nothing already there is read or released.
        if (0 < _Count)
        {
            uint remaining;

            remaining = _Count;
            do
            {
                *(int*)_First = *(int*)_Val;
                _First = (void**)(((byte*)_First) + 4);
                remaining--;
            }
            while (0 < remaining);
        }
    }

    public static unsafe void Fill(void** _First, uint _Count, void** _Val)
    {
        // Fill does the same slot-by-slot copy as UninitializedFill, without an allocator or tag
        // argument.
        if (0 < _Count)
        {
            uint remaining;

            remaining = _Count;
            do
            {
                *(int*)_First = *(int*)_Val;
                _First = (void**)(((byte*)_First) + 4);
                remaining--;
            }
            while (0 < remaining);
        }
    }

    public static unsafe int ReadStream(void* objectId, uint position, byte* buffer, uint numBytes)
    {
        // objectId is passed on unchanged as an IntPtr, together with the buffer address. The
        // position and byte count are cast to int with no check, so values above int.MaxValue
        // arrive negative. The result is whatever StreamAdapter.Read returns.
        return Atalasoft.Imaging.Codec.Pdf.StreamAdapter.Read(new System.IntPtr(objectId), (int)position, new System.IntPtr(buffer), (int)numBytes);
    }

    /// <summary>
    /// The object is allocated on the unmanaged heap with Marshal.AllocHGlobal when the class is
    /// first initialized. Its constructor writes nothing into that memory and only returns the
    /// pointer. Each forwarding wrapper reaches this one pointer through GetStreamLibrary.
    /// </summary>
    private static unsafe Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* s_streamLibrary =
        ConstructFoxitStreamLibrary((Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary*)Marshal.AllocHGlobal(sizeof(Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary)));

    /// <summary>
    /// The one stream-library wrapper that the document and page calls go through.
    /// </summary>
    public static unsafe Atalasoft.Imaging.Codec.Pdf.FoxitStreamLibrary* GetStreamLibrary()
    {
        return s_streamLibrary;
    }

    /// <summary>
    /// Renders the loaded page into a new 24-bit image at the resolution: white where the page is
    /// empty, its annotations drawn. The caller holds the shared lock.
    /// </summary>
    public static unsafe Atalasoft.Imaging.IxvedexImage RenderLoadedPage(Atalasoft.Imaging.Codec.Pdf.FoxitLibrary* h, void* pdfPage, System.Drawing.Drawing2D.SmoothingMode smoothingMode, int resolution)
    {
        int width, height;
        // The width and height are computed once and reused for the image, the engine bitmap, the
        // fill and the render, so all four agree on size.
        GetPageSizeInPixels(h, pdfPage, resolution, &width, &height);
        Atalasoft.Imaging.AtalaImage image = new Atalasoft.Imaging.AtalaImage(width, height, GetPixelFormat(h, 24));
        void* bitmap = null;
        // The engine bitmap is laid over the image's own pixel memory and row stride, so rendering
        // fills image directly. Destroying the engine bitmap afterwards leaves those pixels in
        // image.
        if (!CreateBitmap(h, &bitmap, width, height, 2, (void*)image.ImageData, image.RowStride))
        {
            // The image is disposed before the throw, so a failed bitmap does not leave it
            // allocated.
            image.Dispose();
            throw new Atalasoft.Imaging.ImageException("The engine could not make a " + width + " x " + height + " bitmap.");
        }
        FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
        // The page is drawn from the origin at the full bitmap size, on top of the fill made just
        // before. The boolean that RenderToBitmap returns is not looked at.
        RenderToBitmap(h, pdfPage, &bitmap, 0, 0, width, height, 0x01);
        FPDFBitmap_Destroy(bitmap);
        return image;
    }

    /// <summary>
    /// Takes a reference on the locale implementation at _Ptr, whose count is at offset 4.
    /// </summary>
    public static unsafe void AddLocaleReference(int _Ptr)
    {
        // Interlocked.Increment makes the count update atomic, so locales copied on different
        // threads at the same time do not lose an increment. A zero pointer takes no reference.
        if (_Ptr != 0)
        {
            System.Threading.Interlocked.Increment(ref *(int*)(_Ptr + 4));
        }
    }

    /// <summary>
    /// Assigns _Count characters of _Right from offset _Roff on, or as many as it has.
    /// </summary>
    public static unsafe std.basic_string* AssignString(std.basic_string* h, std.basic_string* _Right, uint _Roff, uint _Count)
    {
        uint size = Size(_Right);
        if (size < _Roff)
        {
            // An offset equal to the length is allowed and gives an empty result. Only an offset
            // past the end, such as 6 for a 5-character string, reaches ThrowOutOfRange.
            ThrowOutOfRange((std._String_base*)h);
        }
        // For "hello" with offset 2 and count uint.MaxValue, Min(uint.MaxValue, 3) gives 3, so
        // "llo" is assigned.
        return AssignString(h, MyPtr(_Right) + _Roff, System.Math.Min(_Count, size - _Roff));
    }

    /// <summary>
    /// Assigns _Count characters from _Ptr. More than the capacity take a new heap block of that
    /// size, filled before the old one is freed, so _Ptr may lie inside the string itself.
    /// </summary>
    public static unsafe std.basic_string* AssignString(std.basic_string* h, sbyte* _Ptr, uint _Count)
    {
        // Growth happens only when the count exceeds the current capacity. From an empty inline
        // string, assigning 20 characters allocates 21 bytes, copies 20, and leaves capacity 20
        // and length 20, with the zero at index 20. Assigning 10 copies into the inline buffer at
        // h + 4 and puts the zero at index 10.
        if ((uint)*(int*)(((byte*)h) + 24) < _Count)
        {
            sbyte* block = AllocateChars((std.char_allocator*)h, _Count + 1);
            MoveChars(block, _Ptr, _Count);
            // Tidy resets the header to the inline form, and the new block pointer and capacity
            // then overwrite it. The new capacity is above the old one, which is at least 15, so
            // CStr and MyPtr will read the heap pointer from now on.
            Tidy(h);
            *(int*)(((byte*)h) + 4) = (int)block;
            *(int*)(((byte*)h) + 24) = (int)_Count;
        }
        else
        {
            // MoveChars uses memmove, so the copy comes out right even when _Ptr points into h's
            // own buffer.
            MoveChars(MyPtr(h), _Ptr, _Count);
        }
        *(int*)(((byte*)h) + 20) = (int)_Count;
        *(MyPtr(h) + _Count) = 0;
        return h;
    }

    /// <summary>
    /// Appends _Count copies of _Ch.
    /// </summary>
    public static unsafe std.basic_string* Append(std.basic_string* h, uint _Count, sbyte _Ch)
    {
        uint size = Size(h);
        // The temporary block holds the old characters followed by the new ones, with no
        // terminator. AssignString copies it into h and adds the zero, and then the block is
        // freed. For "ab" plus three 'x', the block is 5 bytes, "abxxx", and fits the inline
        // buffer.
        sbyte* block = AllocateChars((std.char_allocator*)h, size + _Count);
        MoveChars(block, MyPtr(h), size);
        for (uint i = 0; i < _Count; i++)
        {
            block[size + i] = _Ch;
        }
        AssignString(h, block, size + _Count);
        DeallocateChars((std.char_allocator*)h, block, size + _Count);
        return h;
    }

    /// <summary>
    /// A vector asked for more elements than it can hold.
    /// </summary>
    public static unsafe void ThrowVectorLengthError(std.vector* h)
    {
        // h is not read. The call always ends in InvalidOperationException, so control never
        // returns to the code that called it.
        throw new System.InvalidOperationException("vector<T> too long");
    }
}

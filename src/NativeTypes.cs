// The native types Module.cs names. Its std::string, std::vector and Windows helpers only pass
// them by pointer, so each stands here as an opaque struct.
using System;

namespace std
{
    internal struct _Lockit { }
    internal struct _String_base { }
    internal struct exception { }
    internal struct logic_error { }
    internal struct locale { }
    internal struct _Timevec { }
    internal struct _Scalar_ptr_iterator_tag { }
    /// <summary>The allocator of std::string.</summary>
    internal struct allocator { }
    /// <summary>std::string.</summary>
    internal struct basic_string { }
    /// <summary>The character allocator.</summary>
    internal struct char_allocator { }
    /// <summary>The string value base.</summary>
    internal struct _String_val { }
    /// <summary>std::vector of pointers.</summary>
    internal struct vector
    {
        internal struct iterator { }
        internal struct const_iterator { }
    }
    /// <summary>The pointer allocator.</summary>
    internal struct pointer_allocator { }
    /// <summary>The vector value base.</summary>
    internal struct _Vector_val { }
}

/// <summary>
/// The engine's file-access record: the document's length, the block reader the engine calls
/// and the parameter it hands back. The length is an unsigned long, pointer-sized here.
/// </summary>
internal unsafe struct FPDF_FILEACCESS
{
    public nuint m_FileLen;
    public IntPtr m_GetBlock;
    public void* m_Param;
}

internal struct _s__ThrowInfo { }
internal struct tagBITMAPINFO { }
internal struct HINSTANCE__ { }
internal struct HDC__ { }
internal struct _devicemodeA { }

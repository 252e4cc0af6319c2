using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec.Pdf;

namespace Atalasoft.Imaging.Codec.Pdf
{
    /// <summary>
    /// Carries no data. The Draw methods return it as the result of a drawing call.
    /// </summary>
    public unsafe  class Summary
    {
        
    }
}

using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec.Pdf;

namespace Atalasoft.Imaging.Codec.Pdf
{
    internal class FoxitMonitor
    {
        /// <summary>
        /// The single shared instance is created when the type initializes, and Get always returns
        /// that same object.
        /// </summary>
        static private FoxitMonitor _foxitMonitor = new FoxitMonitor();
        static public FoxitMonitor Get() { return _foxitMonitor; }
    }
}

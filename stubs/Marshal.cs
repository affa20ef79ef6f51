// Stand-in for COM release: there is no COM here, and the Excel stand-in's objects are plain .NET
// objects, which Mono's Marshal.ReleaseComObject refuses.
namespace System.Runtime.InteropServices
{
    internal static class Marshal
    {
        public static int ReleaseComObject(object o)
        {
            return 0;
        }
    }
}

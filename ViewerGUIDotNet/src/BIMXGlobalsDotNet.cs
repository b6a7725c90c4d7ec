/*
 * Holds the application version as three read-only values: an integer, a plain string and a dotted
 * string.
 */
using System.Windows.Forms;
using System.Diagnostics; // Process

namespace ViewerGUIDotNet
{
    public static class BIMXGlobalsDotNet
    {
        public static readonly int BIMX_VERSION_INT = 184;
        public static readonly string BIMX_VERSION_STR = "184";
        public static readonly string BIMX_VERSION_WITH_DOTS_STR = "1.8.4";
    }
}

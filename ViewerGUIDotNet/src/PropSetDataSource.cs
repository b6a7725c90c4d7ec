/*
 * Plain data holder with four settable auto-properties and no behaviour or validation of its own.
 */
using System.Net.Http;
using mapViewerDotNet;

namespace ViewerGUIDotNet
{
    public class PropSetDataSource
    {
        public string Group { get; set; }
        public int Value { get; set; }
        public string Display { get; set; }

        public int DataType { get; set; }
    }
}

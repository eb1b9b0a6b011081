using System.IO;
using DevExpress.XtraReports.UI;

namespace Audit
{
    /// <summary>
    /// A report whose page is the chart image given. The image is copied, so the stream may be
    /// closed once the report is built.
    /// </summary>
    public class GraphReport : XtraReport
    {
        public byte[] ChartImage { get; }

        public GraphReport(Stream image)
        {
            image.Position = 0;
            using (var copy = new MemoryStream())
            {
                image.CopyTo(copy);
                ChartImage = copy.ToArray();
            }
        }
    }
}

// Stand-in for DevExpress XtraPrinting and XtraReports: the export options the grid export reads
// (working replacement), and the report and its print preview (plain stand-in: only a renderer
// could lay out and show a report page).
using System.Drawing.Imaging;

namespace DevExpress.XtraPrinting
{
    public enum TextExportMode { Text }

    public class CsvExportOptions
    {
        public string Separator { get; set; } = ",";
        public TextExportMode TextExportMode { get; set; }
    }

    public class XlsxExportOptions
    {
        /// <summary>The callers do not show what the flag means; it is not used.</summary>
        public XlsxExportOptions(TextExportMode textExportMode, bool flag)
        {
        }
    }

    public class ImageExportOptions
    {
        public ImageExportOptions(ImageFormat format)
        {
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        public bool Landscape { get; set; }

        public void CreateDocument(bool flag) { }
    }

    public class ReportPrintTool
    {
        public ReportPrintTool(XtraReport report)
        {
        }

        public void ShowPreviewDialog() { }
    }
}

// Stand-in for the DevExpress WPF charts (DevExpress.Xpf.Charts; plain stand-in): a chart holds the
// diagram, series, axes, constant lines and strips put into it and gives them back; drawing and
// image export need a renderer, so ExportToImage writes nothing.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Charts
{
    public class ChartControl : Control
    {
        public Diagram Diagram { get; set; }
        public object DataSource { get; set; }
        public Legend Legend { get; set; }

        /// <summary>
        /// Does nothing; DevExpress reloads the chart's data from its sources here.
        /// </summary>
        public void UpdateData() { }
        public void ExportToImage(Stream stream, ImageExportOptions options) { }
    }

    public class Diagram
    {
        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();
    }

    public class XYDiagram2D : Diagram
    {
        public Axis2D AxisX { get; set; } = new Axis2D();
        public Axis2D AxisY { get; set; } = new Axis2D();
        public Axis2D ActualAxisX => AxisX;
        public Axis2D ActualAxisY => AxisY;
        public ObservableCollection<SecondaryAxisY2D> SecondaryAxesY { get; } = new ObservableCollection<SecondaryAxisY2D>();
        public bool EnableAxisXNavigation { get; set; }
        public bool EnableAxisYNavigation { get; set; }

        public event EventHandler<XYDiagram2DZoomEventArgs> Zoom;
        public event EventHandler<XYDiagram2DScrollEventArgs> Scroll;
    }

    public class Axis2D : Control
    {
        public AxisTitle Title { get; set; }
        public Range VisualRange { get; } = new Range();
        /// <summary>
        /// Gives back only the limits last set, 0 and 0 at first, not a range worked out from the
        /// data as DevExpress does.
        /// </summary>
        public Range ActualVisualRange => VisualRange;
        public ObservableCollection<ConstantLine> ConstantLines { get; } = new ObservableCollection<ConstantLine>();
        public ObservableCollection<Strip> Strips { get; } = new ObservableCollection<Strip>();
        public CrosshairAxisLabelOptions CrosshairAxisLabelOptions { get; set; }
    }

    public class SecondaryAxisY2D : Axis2D { }

    public class AxisTitle : ContentControl { }

    public class CrosshairAxisLabelOptions
    {
        public string Pattern { get; set; }
    }

    /// <summary>An axis range: the limits set.</summary>
    public class Range
    {
        public double Min { get; private set; }
        public double Max { get; private set; }

        /// <summary>
        /// Leaves Min and Max as they were; DevExpress returns the range to automatic.
        /// </summary>
        public void SetAuto() { }

        public void SetMinMaxValues(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    public class Series
    {
        public string DisplayName { get; set; }
        public object DataSource { get; set; }
        public string ArgumentDataMember { get; set; }
        public string ValueDataMember { get; set; }
        public Brush Brush { get; set; }
        public string CrosshairLabelPattern { get; set; }
        public bool Visible { get; set; } = true;
        public bool ShowInLegend { get; set; } = true;
        public ObservableCollection<DataFilter> DataFilters { get; } = new ObservableCollection<DataFilter>();
    }

    public class PointSeries2D : Series { }

    public class LineSeries2D : Series { }

    public enum DataFilterCondition { Equal }

    public class DataFilter
    {
        /// <summary>
        /// All four arguments are dropped, so a series here filters none of its points, unlike
        /// DevExpress, which keeps them.
        /// </summary>
        public DataFilter(string columnName, string dataType, DataFilterCondition condition, object value)
        {
        }
    }

    public class ConstantLine
    {
        public object Value { get; set; }
        public bool Visible { get; set; } = true;
        public ContentControl Title { get; } = new ContentControl();
    }

    public class Strip
    {
        public double MinLimit { get; set; }
        public double MaxLimit { get; set; }
        public bool Visible { get; set; } = true;
    }

    public enum HorizontalPosition { RightOutside, Right }

    public class Legend : Control
    {
        public HorizontalPosition HorizontalPosition { get; set; }
    }

    public enum XYDiagram2DZoomEventType { AutoRanged }

    public enum XYDiagram2DScrollEventType { AutoRanged }

    public class XYDiagram2DZoomEventArgs : EventArgs
    {
        public XYDiagram2DZoomEventType Type { get; }
        public Range OldXRange { get; }
        public Range OldYRange { get; }
    }

    public class XYDiagram2DScrollEventArgs : EventArgs
    {
        public XYDiagram2DScrollEventType Type { get; }
        public Range OldXRange { get; }
        public Range OldYRange { get; }
    }
}

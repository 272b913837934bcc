// Stand-in for the DevExpress XtraCharts / DevExpress.Utils enums that MesVis uses (values named as its callers use them).
namespace DevExpress.Utils
{
    /// <summary>
    /// Three-state flag: Default leaves the choice to the chart.
    /// </summary>
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// View a series is created with: Line draws a line series, SwiftPlot a fast line series.
    /// </summary>
    public enum ViewType
    {
        Line,
        SwiftPlot
    }

    public enum ScaleType
    {
        Numerical,
        DateTime
    }

    public enum SeriesAggregateFunction
    {
        None
    }

    /// <summary>
    /// Line pattern of a series.
    /// </summary>
    public enum DashStyle
    {
        Solid,
        Dash,
        Dot
    }

    /// <summary>
    /// Near puts a value axis on the left of the diagram, Far on the right.
    /// </summary>
    public enum AxisAlignment
    {
        Near,
        Far
    }
}

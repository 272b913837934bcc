using System.Drawing;

namespace RENDANOR.LTT.MesVis
{
    /// <summary>
    /// Colours of the chart: one palette colour per measurement series (repeating after the last),
    /// the limit curves and the temperature and voltage curves.
    /// </summary>
    public static class MesVisColors
    {
        public static readonly Color TEMP_COLOR = Color.OrangeRed;

        public static readonly Color VOLTAGE_COLOR = Color.DarkViolet;

        public static readonly Color LIMIT_COLOR = Color.Red;

        public static readonly Color[] SERIES_COLORS = new Color[]
        {
            Color.RoyalBlue,
            Color.ForestGreen,
            Color.DarkOrange,
            Color.Teal,
            Color.Brown,
            Color.MediumVioletRed,
            Color.Olive,
            Color.SteelBlue,
            Color.DimGray,
            Color.DarkCyan,
        };

        public static Color GetSeriesColor(int index)
        {
            return SERIES_COLORS[index % SERIES_COLORS.Length];
        }
    }
}

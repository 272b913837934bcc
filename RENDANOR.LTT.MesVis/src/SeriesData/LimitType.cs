/*
 * Passed to the LimitSeries constructor to choose whether it plots UL or LL.
 */
using DevExpress.XtraCharts;
using RENDANOR.LTT.MesDat.ObjectModel;

namespace RENDANOR.LTT.MesVis.SeriesData
{
    public enum LimitType
    {
        UL,
        LL
    }
}

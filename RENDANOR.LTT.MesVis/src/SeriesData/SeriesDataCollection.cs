/*
 * Holds the chart series wrappers and adds or removes them by kind. GetSeries picks a kind by
 * comparing the ChartSeriesType member name to each item's runtime class name. The Add methods
 * derive new series from every MeasSeries in the list, reusing its chart, DUT and measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.LTT.MesVis.SeriesData
{
    /// <summary>
    /// Member names other than All must equal series class names exactly, since GetSeries compares
    /// them as strings.
    /// </summary>
    public enum ChartSeriesType
    {
        MeasSeries,
        LimitSeries,
        VoltageSeries,
        TemperatureSeries,
        All
    }

    public enum ChartSeriesAxisLocation
    {
        LEFT,
        RIGHT,
    }

    public class SeriesDataCollection : List<SeriesDataBase>
    {
        /// <summary>
        /// Checks for the exact type, so subclasses of LimitSeries do not count.
        /// </summary>
        public bool HasLimitSeries()
        {
            return this.Any(x => x.GetType() == typeof(LimitSeries));
        }

        public bool HasVoltageSeries()
        {
            return this.Any(x => x.GetType() == typeof(VoltageSeries));
        }

        public bool HasTemperatureSeries()
        {
            return this.Any(x => x.GetType() == typeof(TemperatureSeries));
        }

        public IList<SeriesDataBase> GetSeries(ChartSeriesType type)
        {
            if(type == ChartSeriesType.All)
            {
                // Returns this list itself, not a copy.
                return this;
            }

            return this.Where(x => x.GetType().Name.Equals(type.ToString())).ToList();
        }

        public void RemoveSeries(ChartSeriesType type)
        {
            // ToList copies the matches so the list can be changed inside the loop.
            foreach (SeriesDataBase serie in this.GetSeries(type).ToList())
            {
                serie.Remove();
                this.Remove(serie);
            }
        }

        public void AddLimitSeries()
        {
            // For MeasSeries, GetSeries returns a new list, so adding to this collection inside
            // the loop leaves the loop's input unchanged. Each MeasSeries adds two entries, UL and
            // LL.
            foreach (SeriesDataBase serie in this.GetSeries(ChartSeriesType.MeasSeries))
            {
                this.Add(new LimitSeries(serie.ParentChart, serie.DUT, serie.MeasData, LimitType.UL, true));
                this.Add(new LimitSeries(serie.ParentChart, serie.DUT, serie.MeasData, LimitType.LL, true));
            }
        }

        public void AddVoltageSeries()
        {
            // One wrapper is added per MeasSeries, but VoltageSeries draws only when the chart has
            // no "Voltage" series yet, so later wrappers stay empty.
            foreach (SeriesDataBase serie in this.GetSeries(ChartSeriesType.MeasSeries))
            {
                this.Add(new VoltageSeries(serie.ParentChart, serie.DUT, serie.MeasData, true));
            }
        }

        public void AddTemperatureSeries()
        {
            foreach (SeriesDataBase serie in this.GetSeries(ChartSeriesType.MeasSeries))
            {
                this.Add(new TemperatureSeries(serie.ParentChart, serie.DUT, serie.MeasData, true));
            }
        }
    }
}

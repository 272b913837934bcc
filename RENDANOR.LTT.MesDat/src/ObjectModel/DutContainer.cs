/*
 * Holds one device's view of a test container. The constructor builds a new spec from the
 * container's spec, then overrides its DUT name, DUT type and original container name with those
 * from the second spec. Measurements keeps the device's measurements, and CurrentQuery holds the
 * set that the read-only properties summarise. ClearData resets both lists' contents.
 */
using System.Collections.Generic;
using System.Linq;
using NLog;
using System;
using System.Data;
namespace RENDANOR.LTT.MesDat.ObjectModel
{
    public class DutContainer
    {
        public TestContainer TestContainer { get; private set; }

        public TestContainerSpec ContainerSpec { get; private set;}

        public string DisplayName
        {
            get
            {
                return Name + " / " + Type;
            }
        }

        public string Name
        {
            get
            {
                return ContainerSpec.DutName;
            }
        }

        public string Type
        {
            get
            {
                return ContainerSpec.DutType;
            }
        }

        public IList<Measurement> Measurements { get; private set; }

        public DateTime MinDate { get; set; }

        public DateTime MaxDate { get; set; }

        public IList<Measurement> CurrentQuery { get; set; }

        public bool CurrentQueryHasData
        {
            get
            {
                // Returns false when the query is empty, and true as soon as one measurement has a
                // Count above zero.
                return CurrentQuery.Any(x => x.Count > 0);
            }
        }

        public MeasurementFilter CurrentFilter
        {
            get
            {
                // An empty query yields a fresh default filter; otherwise the first measurement's
                // filter stands for the whole query.
                if (CurrentQuery.Count == 0)
                    return new MeasurementFilter();
                else
                    return CurrentQuery.First().CurrentFilter;
            }
        }

        public int TotalNumberOfQueriedData
        {
            get
            {
                // Sums OriginalCount over the query, giving 0 when it is empty.
                return CurrentQuery.Select(m => m.OriginalCount).Sum();
            }
        }

        public int MaxOriginalValuesPerQueriedMeasurement
        {
            get
            {
                // DefaultIfEmpty(0) stops Max from throwing on an empty query: counts 3 and 7 give
                // 7, and no measurements give 0.
                return CurrentQuery.Select(m => m.OriginalCount).DefaultIfEmpty(0).Max();
            }
        }

        public int MaxActualValuesPerQueriedMeasurement
        {
            get
            {
                return CurrentQuery.Select(m => m.Count).DefaultIfEmpty(0).Max();
            }
        }

        public DutContainer(TestContainer container, TestContainerSpec spec)
        {
            TestContainer = container;
            ContainerSpec = new TestContainerSpec(container.ContainerSpec);
            ContainerSpec.DutName = spec.DutName;
            ContainerSpec.DutType = spec.DutType;
            ContainerSpec.OriginalContainerName = spec.OriginalContainerName;
            CurrentQuery = new List<Measurement>();
            Measurements = new List<Measurement>();
            // MinValue and MaxValue start the date range fully open.
            MinDate = DateTime.MinValue;
            MaxDate = DateTime.MaxValue;
        }

        public void ClearData()
        {
            // Each measurement is cleared but stays in Measurements, while CurrentQuery itself is
            // emptied.
            foreach (var p in Measurements)
                p.Clear();
            CurrentQuery.Clear();
        }
    }
}

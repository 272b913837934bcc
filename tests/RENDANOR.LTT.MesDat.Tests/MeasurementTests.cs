using System;
using System.Collections.Generic;
using System.Linq;
using RENDANOR.LTT.MesDat.ObjectModel;
using Xunit;

namespace RENDANOR.LTT.MesDat.Tests
{
    public class MeasurementTests
    {
        [Fact]
        public void Averaging_NegativeValues_GiveNegativeBlockMinAndMax()
        {
            // All four records land in one block: its mean -4.5 is (-5 - 3 - 4 - 6) / 4 = -18 / 4.
            var t0 = new DateTime(2024, 1, 1);
            var measurement = new Measurement() { ID = 1, Name = "Curr" };
            measurement.OriginalValues = new List<MeasurementRecordSet>
            {
                TestEnvironment.Record(t0, 1, "Curr", -5),
                TestEnvironment.Record(t0.AddSeconds(1), 1, "Curr", -3),
                TestEnvironment.Record(t0.AddSeconds(2), 1, "Curr", -4),
                TestEnvironment.Record(t0.AddSeconds(5), 1, "Curr", -6),
            };
            var options = new DataAggregationOptions();
            options.EnableAveraging(3000, true);
            measurement.AggregationOptions = options;

            var block = Assert.Single(measurement.Values);
            // Every value is below zero, so the expected max of -3 and min of -6 are both
            // negative.
            Assert.Equal(-3, block.MeasValMax);
            Assert.Equal(-6, block.MeasValMin);
            Assert.Equal(-4.5, block.MeasValAverage, 6);
        }
    }
}

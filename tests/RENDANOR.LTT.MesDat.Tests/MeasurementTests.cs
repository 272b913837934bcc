/*
 * Checks how Measurement builds its Values from OriginalValues, Range and AggregationOptions. One
 * test checks averaging with negative values. The other assigns these inputs in different orders
 * to show that a range set earlier still filters later results.
 */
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
            // The block width is 3000 ms.
            options.EnableAveraging(3000, true);
            measurement.AggregationOptions = options;

            // All four records fall in one block here, including the one at 5 s. The maximum is
            // -3, the minimum is -6 and the average is (-5-3-4-6)/4 = -4.5, so negative values are
            // kept as they are.
            var block = Assert.Single(measurement.Values);
            Assert.Equal(-3, block.MeasValMax);
            Assert.Equal(-6, block.MeasValMin);
            Assert.Equal(-4.5, block.MeasValAverage, 6);
        }

        [Fact]
        public void Values_KeepTheRange_WhenOptionsOrRecordsAreSetAfterIt()
        {
            var t0 = new DateTime(2024, 1, 1);
            var measurement = new Measurement() { ID = 1, Name = "Volt" };
            measurement.OriginalValues = Enumerable.Range(0, 4).Select(i => TestEnvironment.Record(t0.AddSeconds(i), 1, "Volt", i)).ToList();
            // Each record's value equals its second, 0 to 3. The range covers seconds 1 and 2, and
            // both ends are included.
            measurement.Range = new MeasurementRange(t0.AddSeconds(1), t0.AddSeconds(2));

            measurement.AggregationOptions = new DataAggregationOptions();
            // Assigning options after the range must still apply the range.
            Assert.Equal(new double[] { 1, 2 }, measurement.Values.Select(x => x.MeasVal));

            // Only the record at 1 s lies inside the range. Count follows the filtered values, not
            // the two original records.
            measurement.OriginalValues = new List<MeasurementRecordSet> { TestEnvironment.Record(t0.AddSeconds(1), 1, "Volt", 7), TestEnvironment.Record(t0.AddSeconds(3), 1, "Volt", 9) };
            Assert.Equal(7, Assert.Single(measurement.Values).MeasVal);
            Assert.Equal(1, measurement.Count);
        }
    }
}

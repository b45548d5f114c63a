/*
 * Checks the archive depth calculation from the factory: files, volume per file, a period in
 * seconds and a list of value pairs give a duration, and an empty list gives zero.
 */
using System;
using System.Collections.Generic;
using ArchiveDepthCalculation;
using Xunit;

namespace Calibration.Tests
{
    public class ArchiveDepthTests
    {
        [Fact]
        public void EstimatesOverwritePeriodFromFilesVolumePeriodAndValues()
        {
            var calculation = ArchiveDepthCalculationFactory.GetInstance("");
            // Traced: 10 × 100 × 60 = 60000, and 60000 / 80 = 750 s; the second case, 6e9, divides
            // by the same 80 to 75000000 s.
            var period = calculation.Calculate(10, 100, 60, new List<Tuple<uint, uint>> { Tuple.Create(2u, 5u) });
            Assert.Equal(TimeSpan.FromSeconds(750), period);
            // 100000 files of 1000 values every 60 s: the product is past the 32-bit range.
            Assert.Equal(TimeSpan.FromSeconds(75000000),
                calculation.Calculate(100000, 1000, 60, new List<Tuple<uint, uint>> { Tuple.Create(2u, 5u) }));
        }

        [Fact]
        public void EmptyValueListGivesZero()
        {
            var period = ArchiveDepthCalculationFactory.GetInstance().Calculate(10, 100, 60, new List<Tuple<uint, uint>>());
            Assert.Equal(TimeSpan.Zero, period);
        }
    }
}

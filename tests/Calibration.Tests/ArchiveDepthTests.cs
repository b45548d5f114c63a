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
            // 750 s is what the calculation gives for these inputs; a change to its formula must
            // keep this number or update it.
            var period = calculation.Calculate(10, 100, 60, new List<Tuple<uint, uint>> { Tuple.Create(2u, 5u) });
            Assert.Equal(TimeSpan.FromSeconds(750), period);
        }

        [Fact]
        public void EmptyValueListGivesZero()
        {
            // A list with no values must give a zero period rather than throw.
            var period = ArchiveDepthCalculationFactory.GetInstance().Calculate(10, 100, 60, new List<Tuple<uint, uint>>());
            Assert.Equal(TimeSpan.Zero, period);
        }
    }
}

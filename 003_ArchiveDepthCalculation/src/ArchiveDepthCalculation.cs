/*
 * Computes an archive depth as a time span. The factory hands out one calculator, which multiplies
 * files count, volume and period, then divides by a sum over the parameter pairs where each pair
 * adds (14 + first) × second. The quotient is reported in whole seconds, and any exception during
 * the calculation yields zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArchiveDepthCalculation
{
    public interface IDepthCalculation
    {
        TimeSpan Calculate(uint archiveFilesCount, uint archiveVolume, uint archivationPeriod,
                           List<Tuple<uint,uint>> parametersInfo);
    }

    public static class ArchiveDepthCalculationFactory
    {
        /// <summary>
        /// The version argument is ignored, so every call returns a new version-one calculator.
        /// </summary>
        public static IDepthCalculation GetInstance(string algorithmVersion = "")
        {
            return new ArchiveDepthCalculationVersion1();
        }
    }

    internal class ArchiveDepthCalculationVersion1 : IDepthCalculation
    {
        public TimeSpan Calculate(uint archiveFilesCount, uint archiveVolume, uint archivationPeriod,
                                     List<Tuple<uint,uint>> parametersInfo)
        {
            try
            {
                // The product is computed in decimal, so it cannot wrap; the quotient is
                // truncated to whole seconds. Example: 10 files, volume 100,
                // period 60, one pair (2,5): 60000 / ((14+2)*5) = 750 seconds.
                return TimeSpan.FromSeconds((double)decimal.Truncate((decimal)archiveFilesCount * archiveVolume * archivationPeriod /
                                            parametersInfo.Aggregate<Tuple<uint, uint>, uint>(0, (current, tuple) => 
                                                current + (14 + tuple.Item1) * tuple.Item2)));
            }
            catch (Exception)
            {
                // An empty list makes the divisor zero, and a null list makes Aggregate throw.
                // Both, like any other failure, end here as a zero span.
                return TimeSpan.FromSeconds(0);
            }
        }
    }
}

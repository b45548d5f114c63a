/*
 * Checks the two calibration math libraries and the hand-over settings contract against
 * hand-worked numbers. The linear factory's algorithms return a slope K and an offset B, while the
 * coefficient factory's algorithms return a coefficient array, reached through the Coefficients
 * helper. The last test round-trips AdjustmentParametersInfo through DataContractJsonSerializer,
 * once with serial and once with TCP communication settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Runtime.Serialization.Json;
using CalibrationUtilityTool.Interaction;
using Xunit;
using LinearFactory = CalibrationCalculation.Factories.AlgorithmFactory;
using LinearPoint = CalibrationCalculation.Models.CheckPoint;
using CoefficientFactory = Calibration.Calculation.Factories.AlgorithmFactory;
using CoefficientPoint = Calibration.Calculation.Models.CheckPoint;

namespace Calibration.Tests
{
    public class CalculationTests
    {
        [Fact]
        public void LinearFactoryComputesSlopeAndOffset()
        {
            var factory = new LinearFactory();
            // The points (0,1) and (2,5) give K = (5 - 1) / (2 - 0) = 2, and B = 1 is the Y where
            // X is 0.
            var twoPoint = factory.GetInstance(CalibrationCalculation.TypeAlgorithm.TwoPoint)
                .Calculation(new List<LinearPoint> { new LinearPoint { X = 0, Y = 1 }, new LinearPoint { X = 2, Y = 5 } });
            Assert.Equal(2, twoPoint.K);
            Assert.Equal(1, twoPoint.B);

            var single = new List<LinearPoint> { new LinearPoint { X = 2, Y = 6 } };
            // With a single point the test expects a line through the origin: K = 6 / 2 = 3.
            Assert.Equal(3, factory.GetInstance(CalibrationCalculation.TypeAlgorithm.TwoPoint).Calculation(single).K);

            // A default point (0, 0) and the point (4, 7): the expected K of 1 and B of 3 match 7
            // = 1 × 4 + 3.
            var delta = factory.GetInstance(CalibrationCalculation.TypeAlgorithm.DeltaTwoPoint)
                .Calculation(new List<LinearPoint> { new LinearPoint(), new LinearPoint { X = 4, Y = 7 } });
            Assert.Equal(1, delta.K);
            Assert.Equal(3, delta.B);
            // A value outside the enum's named members must be refused by the factory rather than
            // mapped to some algorithm.
            Assert.Throws<ArgumentOutOfRangeException>(() => factory.GetInstance((CalibrationCalculation.TypeAlgorithm)7));
        }

        /// <summary>
        /// Pairs the flat list as X, Y, X, Y and so on; an odd count throws
        /// IndexOutOfRangeException at xy[i + 1].
        /// </summary>
        private static IReadOnlyList<double> Coefficients(Calibration.Calculation.TypeAlgorithm type, params double[] xy)
        {
            var points = new List<CoefficientPoint>();
            for (var i = 0; i < xy.Length; i += 2)
                points.Add(new CoefficientPoint { X = xy[i], Y = xy[i + 1] });
            return CoefficientFactory.GetInstance(type).Calculate(points).CalibrationCoeffsArray;
        }

        [Fact]
        public void CoefficientFactoryComputesEachAlgorithm()
        {
            // Incline from one point is 10 / 4 = 2.5; delta from one point is 12 - 10 = 2.
            Assert.Equal(new[] { 2.5 }, Coefficients(Calibration.Calculation.TypeAlgorithm.Incline, 4, 10));
            Assert.Equal(new[] { 2.0 }, Coefficients(Calibration.Calculation.TypeAlgorithm.DeltaTwoPoint, 10, 12));

            // Through (1,3) and (3,7) the slope 2 comes first, then the intercept 1, each checked
            // to 9 decimal places.
            var line = Coefficients(Calibration.Calculation.TypeAlgorithm.Polynomial1, 1, 3, 3, 7);
            Assert.Equal(2, line[0], 9);
            Assert.Equal(1, line[1], 9);
            // y = x^2 - 2x + 3 through three points
            var parabola = Coefficients(Calibration.Calculation.TypeAlgorithm.Polynomial2, 0, 3, 1, 2, 2, 3);
            // Coefficients come highest power first; check: x = 1 gives 1 - 2 + 3 = 2. Rounding to
            // 9 places absorbs floating-point error from the solve.
            Assert.Equal(new[] { 1.0, -2.0, 3.0 }, new[] { Math.Round(parabola[0], 9), Math.Round(parabola[1], 9), Math.Round(parabola[2], 9) });

            // y = r0 * x / (pmax - x) with r0 = 10, pmax = 20
            var hyperbole = Coefficients(Calibration.Calculation.TypeAlgorithm.HyperboleTwoPoint, 10, 10, 15, 30);
            // Check: 10 × 10 / (20 - 10) = 10 and 10 × 15 / (20 - 15) = 30, so the array holds r0
            // = 10 first, then pmax = 20.
            Assert.Equal(10, hyperbole[0], 9);
            Assert.Equal(20, hyperbole[1], 9);
        }

        [Fact]
        public void ConnectionHandOverRoundTripsThroughItsDataContract()
        {
            var info = new AdjustmentParametersInfo
            {
                ProtocolName = "Modbus",
                Culture = "en-US",
                Communication = new SerialCommunicationSettings { Port = "/dev/ttyS1", Address = "16", BaudRate = 115200, DataBits = 8, Parity = Parity.Even, StopBits = StopBits.Two }
            };
            // The known types let the serializer write and read the concrete settings class behind
            // the Communication property.
            var serializer = new DataContractJsonSerializer(typeof(AdjustmentParametersInfo), AdjustmentParametersInfo.KnownType);
            var stream = new MemoryStream();
            serializer.WriteObject(stream, info);
            // Rewinds to the start; reading from the end position would find no JSON.
            stream.Position = 0;
            var back = (AdjustmentParametersInfo)serializer.ReadObject(stream);

            Assert.Equal("Modbus", back.ProtocolName);
            Assert.Equal("en-US", back.Culture);
            // IsType requires the exact class, so the round trip must keep the serial subtype
            // rather than a base type.
            var serial = Assert.IsType<SerialCommunicationSettings>(back.Communication);
            Assert.Equal(("/dev/ttyS1", "16", 115200, Parity.Even, StopBits.Two), (serial.Port, serial.Address, serial.BaudRate, serial.Parity, serial.StopBits));

            // The same object and serializer, now with TCP settings, written to a fresh stream.
            info.Communication = new TcpCommunicationSettings { IpAddress = "127.0.0.1", IpPort = "502" };
            stream = new MemoryStream();
            serializer.WriteObject(stream, info);
            stream.Position = 0;
            var tcp = Assert.IsType<TcpCommunicationSettings>(((AdjustmentParametersInfo)serializer.ReadObject(stream)).Communication);
            Assert.Equal(("127.0.0.1", "502"), (tcp.IpAddress, tcp.IpPort));
        }
    }
}

/*
 * Exercises the shared tool library: logging routed into separate folders, data-contract
 * serialization to XML and JSON with zipping, password hashing, and IPv4 helpers. Each test builds
 * its own inputs and checks only returned values, files written to disk or thrown exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using Jalmenex.Common.Tools.Crypto;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Common.Tools.Serialization;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// Register.Parent points back to the Holder whose Nodes list contains it, so the round trip
    /// keeps its cycle only if serialization preserves object references, which Assert.Same checks.
    /// </summary>
    [DataContract] public class Node { [DataMember] public string Name; [DataMember] public Holder Parent; }
    /// <summary>
    /// Holder.Nodes is typed as List&lt;Node&gt;, so the tests pass typeof(Register) as a known
    /// type to both the serialize and deserialize calls.
    /// </summary>
    [DataContract] public class Register : Node { [DataMember] public int Address; }
    [DataContract] public class Holder { [DataMember] public List<Node> Nodes = new List<Node>(); [DataMember] public byte[] Key; }

    public class ToolsTests
    {
        [Fact]
        public void LoggingWritesToConfiguredFilesAndSnifferToItsOwn()
        {
            // A GUID-named folder under the temp path means the single-file lookups below can only
            // find files from this run.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string log = Path.Combine(root, "log"), sniffer = Path.Combine(root, "sniffer"), watch = Path.Combine(root, "watch");
            // The test expects the first two folders to each get a "Log" subfolder holding exactly
            // one file, and the third folder never to be created because nothing is logged to it.
            JalmenexLogging.ReconfigLoggers(log, sniffer, watch);

            // The assertion below expects the level, the type's full name, the method, the context
            // and the exception message, in that order and separated by pipes.
            JalmenexLogging.LogErrorException(typeof(ToolsTests), "Run", "ctx", new InvalidOperationException("boom"));
            // The test wraps the packet write between the lock and unlock calls, in that order.
            JalmenexLogging.LockSnifferLogFile();
            JalmenexLogging.LogSnifferPacket(1, "10:00", "RS485", "PC", "Modbus", 8, "Request", "info", "01 03", "read");
            JalmenexLogging.UnLockSnifferLogFile();

            var logText = File.ReadAllText(Directory.GetFiles(Path.Combine(log, "Log")).Single());
            Assert.Contains("ERROR|Tools.Tests.ToolsTests|Run|ctx|boom", logText);
            // The packet's data must appear only in the sniffer file, never in the general log.
            Assert.DoesNotContain("01 03", logText);
            // Each LogSnifferPacket argument becomes one tab-separated field, in the order it was
            // passed.
            Assert.Contains("1\t10:00\tRS485\tPC\tModbus\t8\tRequest\tinfo\t01 03\tread",
                File.ReadAllText(Directory.GetFiles(Path.Combine(sniffer, "Log")).Single()));
            Assert.False(Directory.Exists(watch));
        }

        [Fact]
        public void ProjectGraphIsSerializedZippedAndReadBack()
        {
            // The hash bytes check that a byte array survives XML serialization and zipping
            // unchanged.
            var holder = new Holder { Key = new CryptoService().GenerateHash("1234") };
            holder.Nodes.Add(new Register { Name = "Baud", Address = 7, Parent = holder });
            var knownTypes = new[] { typeof(Register) };

            // Zip takes Serialize's output directly, and Deserialize takes Unzip's, so each pair
            // must agree on the byte format.
            var archive = FileZipping.Zip(Serialization.Serialize(holder, knownTypes));
            var read = (Holder)Serialization.Deserialize(FileZipping.Unzip(archive), typeof(Holder), knownTypes);

            var register = Assert.IsType<Register>(read.Nodes.Single());
            Assert.Equal(("Baud", 7), (register.Name, register.Address));
            Assert.Same(read, register.Parent);
            Assert.Equal(holder.Key, read.Key);
            // Three bytes that are not an archive make Unzip throw InvalidDataException instead of
            // returning data.
            Assert.Throws<InvalidDataException>(() => FileZipping.Unzip(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void JsonRoundTripWithKnownTypes()
        {
            var holder = new Holder { Nodes = { new Register { Name = "A", Address = 3 } } };
            // The known type is passed as a trailing argument; the assertion below also requires
            // the JSON to be written without line breaks.
            var json = Serialization.SerializeJson(holder, typeof(Register));
            var read = (Holder)Serialization.DeserializeJson(json, typeof(Holder), typeof(Register));
            Assert.DoesNotContain("\n", json);
            Assert.Equal(3, Assert.IsType<Register>(read.Nodes.Single()).Address);
        }

        [Fact]
        public void CryptoServiceAcceptsRightPasswordOnly()
        {
            var service = new CryptoService();
            var key = service.GenerateHash("secret");
            // The same password passes, a change of letter case fails, and a 3-byte key returns
            // false rather than throwing.
            Assert.True(service.VerifyPassword("secret", key));
            Assert.False(service.VerifyPassword("Secret", key));
            Assert.False(service.VerifyPassword("secret", new byte[3]));
        }

        [Fact]
        public void IpHelperExpandsRangeAndRefusesNonIpv4()
        {
            var range = IPAddress.Parse("10.0.0.254").GetIpRange(IPAddress.Parse("10.0.1.1")).Select(ip => ip.ToString());
            Assert.Equal(new[] { "10.0.0.254", "10.0.0.255", "10.0.1.0", "10.0.1.1" }, range);
            // A range up to the last address ends there (the scan's default end when no address is known).
            Assert.Equal(2, IPAddress.Parse("255.255.255.254").GetIpRange(IPAddress.Broadcast).Take(3).Count());
            Assert.Equal(1, IpHelper.Compare(IPAddress.Parse("10.0.1.0"), IPAddress.Parse("10.0.0.9")));
            Assert.Equal("10.0.0.1", IpHelper.ChangeLastOctet(IPAddress.Parse("10.0.0.77"), 1).ToString());
            // ToList enumerates the range because the test expects the exception for an IPv6
            // address while the sequence is being consumed.
            Assert.Throws<NotSupportedException>(() => IPAddress.IPv6Loopback.GetIpRange(IPAddress.IPv6Loopback).ToList());
            Assert.Equal("a b", "a\u0001b".ReplaceAll(new[] { '\u0001' }, " "));
        }
    }
}

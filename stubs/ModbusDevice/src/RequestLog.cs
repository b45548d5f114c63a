// Request log of the Modbus device stand-in: each request for its unit, with the time it came,
// its function code, first address and count, so that a test sees how often a master polls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModbusDevice
{
    public sealed partial class ModbusDeviceStandIn
    {
        private readonly List<ModbusRequest> _requests = new List<ModbusRequest>();

        /// <summary>The requests answered so far, oldest first.</summary>
        public IReadOnlyList<ModbusRequest> Requests
        {
            get
            {
                lock (_requests)
                    return _requests.ToList();
            }
        }

        partial void LogRequest(byte[] request)
        {
            lock (_requests)
                _requests.Add(new ModbusRequest(DateTime.UtcNow, request[1], Word(request, 2), Word(request, 4)));
        }
    }

    public sealed class ModbusRequest
    {
        public ModbusRequest(DateTime time, byte function, ushort start, ushort count)
        {
            Time = time;
            Function = function;
            Start = start;
            Count = count;
        }

        public DateTime Time { get; }
        public byte Function { get; }
        public ushort Start { get; }
        public ushort Count { get; }

        /// <summary>Whether this request reads (functions 1-4) the given address.</summary>
        public bool Reads(ushort address) => Function >= 1 && Function <= 4 && Start <= address && address < Start + Count;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace MxCommunicationTcp.Tools
{
    public static class IpHelpers
    {
        /// <summary>
        /// Inclusive range, empty when start is above end. ToUint runs on first enumeration, so an
        /// IPv6 argument throws only then.
        /// </summary>
        public static IEnumerable<IPAddress> GetIpRange(IPAddress startIp, IPAddress endIp)
        {
            uint sIp = startIp.ToUint();
            uint eIp = endIp.ToUint();

            while (sIp <= eIp)
            {
                yield return new IPAddress(ReverseBytesArray(sIp));
                sIp++;
            }
        }

        private static uint ReverseBytesArray(uint ip)
        {
            return (uint)BitConverter.ToInt32(BitConverter.GetBytes(ip).Reverse().ToArray(), 0);
        }
    }
}

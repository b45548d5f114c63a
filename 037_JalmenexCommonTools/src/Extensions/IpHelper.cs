/*
 * IPv4 helpers for building and checking scan ranges: replacing the last octet, ordering two
 * addresses byte by byte, turning an address into an integer and listing every address between two
 * bounds. GetIpRange counts in integers made by ToUint, then turns each integer back into an
 * address through ReverseBytesArray.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Jalmenex.Common.Tools.Extensions
{
    public static class IpHelper
    {
        public static IPAddress ChangeLastOctet(this IPAddress ip, byte value)
        {
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                var ipBytes = ip.GetAddressBytes();
                ipBytes[ipBytes.Length - 1] = value;
                return new IPAddress(ipBytes);            
            }
            return ip;
        }

        
        /// <summary>
        /// Bytes are compared from the first octet onward, and the first difference decides -1 or
        /// 1. Addresses of different families, or identical ones, give 0.
        /// </summary>
        public static int Compare(this IPAddress ip1, IPAddress ip2)
        {
            int result = 0;
            if (ip1.AddressFamily == ip2.AddressFamily)
            {
                var ip1Bytes = ip1.GetAddressBytes();
                var ip2Bytes = ip2.GetAddressBytes();

                for (int i = 0; i < ip1Bytes.Length; i++)
                {
                    if (ip1Bytes[i] < ip2Bytes[i])
                    {
                        result = -1;
                        break;
                    }
                    if (ip1Bytes[i] > ip2Bytes[i])
                    {
                        result = 1;
                        break;
                    }
                }
            }
            return result;
        }

        public static uint ToUint(this IPAddress ip)
        {
            if (ip.AddressFamily != AddressFamily.InterNetwork)
                throw new NotSupportedException();
            var converter = new ByteConverter();
            uint result = 0;
            var bytes = ip.GetAddressBytes();
            int shift = 24;

            foreach (var value in bytes)
            {
                if (result == 0)
                {
                    result = (uint)converter.ConvertTo(value, typeof(uint)) << shift;
                    shift = shift - 8;
                }
                else
                {
                    if (shift >= 8)
                        result = result + ((uint)converter.ConvertTo(value, typeof(uint)) << shift);
                    else
                        result = result + (uint)converter.ConvertTo(value, typeof(uint));
                    shift = shift - 8;
                    
                }
            }
            return result;
        }

        /// <summary>
        /// Inclusive range, empty when start is above end, ending after 255.255.255.255 too. ToUint
        /// runs on first enumeration, so an IPv6 argument throws only then.
        /// </summary>
        public static IEnumerable<IPAddress> GetIpRange(this IPAddress startIp, IPAddress endIp)
        {
            uint sIp = startIp.ToUint();
            uint eIp = endIp.ToUint();

            while (sIp <= eIp)
            {
                // The counter holds the address with its most significant byte first, and
                // ReverseBytesArray reorders it into the value the IPAddress constructor expects.
                yield return new IPAddress(ReverseBytesArray(sIp));
                // The post-increment tests the old value, so the loop stops after uint.MaxValue
                // instead of wrapping sIp to 0, which would keep the condition true forever.
                if (sIp++ == uint.MaxValue)
                    yield break;
            }
        }

        public static uint ReverseBytesArray(this uint ip)
        {
            // On a little-endian host, 0xC0A80101 becomes the bytes C0 A8 01 01, read back as
            // 0x0101A8C0. IPAddress reads that value low byte first, giving 192.168.1.1.
            return (uint)BitConverter.ToInt32(BitConverter.GetBytes(ip).Reverse().ToArray(), 0);
        }
    }
}

// ContainersVer2 files of the Modbus device stand-in: password-protected files moved through a
// transfer block of holding registers. 0xE000 file number, 0xE001-0xE002 offset, 0xE003 command
// (1 take the window at the offset, 2 put the file at the offset into the window, 3 commit the
// written file, the offset being its length), 0xE004-0xE005 file length, 0xE006 the 120-register
// window. Files travel encrypted with the device password (DES-CBC, IV "superkey", the key two
// running hashes of the password; the plain data zero-padded to 8 bytes and followed by its
// length and CRC-32, little-endian); a commit that does not decrypt is refused
// with exception code 4. File 2 is the firmware: after it the device restarts, silent for
// RebootMilliseconds, and its version registers (0xF010, 16) take the word after "FIRMWARE ".
// The program takes the device password as --password <text>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ModbusDevice
{
    public sealed partial class ModbusDeviceStandIn
    {
        public const ushort FileControl = 0xE000, FileLength = 0xE004, FileWindow = 0xE006, WindowRegisters = 120;
        public const ushort FirmwareFile = 2, FirmwareVersionRegister = 0xF010;

        private readonly Dictionary<ushort, byte[]> _files = new Dictionary<ushort, byte[]>();
        private readonly List<byte> _incoming = new List<byte>();
        private byte[] _window = new byte[0];
        private byte[] _outgoing = new byte[0];
        private int _outgoingOffset;
        private DateTime _silentUntil;

        public string Password { get; set; } = string.Empty;

        public int RebootMilliseconds { get; set; } = 3000;

        /// <summary>How many firmware files the device took.</summary>
        public int FirmwareWrites { get; private set; }

        /// <summary>The plain content of a file; null when it was never written.</summary>
        public byte[] StoredFile(ushort number)
        {
            lock (_tables)
                return _files.TryGetValue(number, out var file) ? file : null;
        }

        partial void AnswerFile(byte[] request, ref byte[] answer)
        {
            lock (_tables)
            {
                if (DateTime.UtcNow < _silentUntil)
                {
                    answer = new byte[0];
                    return;
                }

                var function = request[1];
                var start = Word(request, 2);
                var count = Word(request, 4);
                if (function == 16 && start == FileWindow && count <= WindowRegisters)
                {
                    _window = request.Skip(7).Take(count * 2).ToArray();
                    answer = Frame(request, request.Skip(2).Take(4));
                }
                else if (function == 16 && start == FileControl && count == 4)
                    answer = Command(request, Word(request, 7), (Word(request, 9) << 16) | Word(request, 11), Word(request, 13));
                else if (function == 3 && start == FileLength && count == WindowRegisters + 2)
                    answer = Frame(request, new[] {(byte) (count * 2)}.Concat(Bytes((ushort) (_outgoing.Length >> 16))).Concat(Bytes((ushort) _outgoing.Length))
                        .Concat(_outgoing.Skip(_outgoingOffset).Concat(new byte[WindowRegisters * 2]).Take(WindowRegisters * 2)));
            }
        }

        private byte[] Command(byte[] request, ushort file, int offset, ushort command)
        {
            switch (command)
            {
                case 1:
                    if (offset == 0)
                        _incoming.Clear();
                    if (offset != _incoming.Count)
                        return Error(request, 3);
                    _incoming.AddRange(_window);
                    break;
                case 2:
                    if (offset == 0)
                        _outgoing = Encrypt(_files.TryGetValue(file, out var plain) ? plain : new byte[0]);
                    _outgoingOffset = offset;
                    break;
                case 3:
                    try
                    {
                        _files[file] = Decrypt(_incoming.Take(offset).ToArray());
                    }
                    catch (CryptographicException)
                    {
                        return Error(request, 4);
                    }

                    if (file == FirmwareFile)
                        Restart(Encoding.ASCII.GetString(_files[file]));
                    break;
                default:
                    return Error(request, 3);
            }

            return Frame(request, request.Skip(2).Take(4));
        }

        private void Restart(string firmware)
        {
            FirmwareWrites++;
            _silentUntil = DateTime.UtcNow.AddMilliseconds(RebootMilliseconds);
            if (!firmware.StartsWith("FIRMWARE "))
                return;
            var version = Encoding.ASCII.GetBytes(firmware.Substring(9).Split(' ', '\r', '\n')[0]);
            for (var i = 0; i < 16; i++)
                _tables["holding"][(ushort) (FirmwareVersionRegister + i)] =
                    (ushort) (((i * 2 < version.Length ? version[i * 2] : 0) << 8) | (i * 2 + 1 < version.Length ? version[i * 2 + 1] : 0));
        }

        private byte[] Encrypt(byte[] data)
        {
            var plain = new byte[(data.Length + 7) / 8 * 8 + 8];
            Array.Copy(data, plain, data.Length);
            BitConverter.GetBytes(data.Length).CopyTo(plain, plain.Length - 8);
            BitConverter.GetBytes(Crc32(data)).CopyTo(plain, plain.Length - 4);
            return Cipher(plain, true);
        }

        private byte[] Decrypt(byte[] data)
        {
            if (data.Length < 8 || data.Length % 8 != 0)
                throw new CryptographicException();
            var plain = Cipher(data, false);
            var length = BitConverter.ToInt32(plain, plain.Length - 8);
            if (length < 0 || length > plain.Length - 8 || Crc32(plain.Take(length).ToArray()) != BitConverter.ToUInt32(plain, plain.Length - 4))
                throw new CryptographicException();
            return plain.Take(length).ToArray();
        }

        private byte[] Cipher(byte[] data, bool encrypt)
        {
            using (var des = DES.Create())
            {
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.None;
                des.Key = Key(Password);
                des.IV = Encoding.ASCII.GetBytes("superkey");
                using (var transform = encrypt ? des.CreateEncryptor() : des.CreateDecryptor())
                using (var stream = new MemoryStream())
                {
                    using (var crypto = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                        crypto.Write(data, 0, data.Length);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>The DES key of a password: two running hashes over its odd and even bytes (code page 1251); bytes 1..8 without one.</summary>
        private static byte[] Key(string password)
        {
            if (string.IsNullOrEmpty(password))
                return new byte[] {1, 2, 3, 4, 5, 6, 7, 8};
            var bytes = Encoding.GetEncoding(1251).GetBytes(password);
            uint first = 0, second = 0;
            for (var i = 0; i < bytes.Length; i++)
            {
                if (i % 2 == 0)
                {
                    first += bytes[i];
                    first -= (first << 13) | (first >> 19);
                }
                else
                {
                    second += bytes[i];
                    second -= (second << 13) | (second >> 19);
                }
            }

            return BitConverter.GetBytes(first).Concat(BitConverter.GetBytes(second)).ToArray();
        }

        private static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }

            return ~crc;
        }
    }
}

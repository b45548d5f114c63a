using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using FenleLix.Localization.Properties;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// The password of an Mx device is the key its program image is encrypted with: the image is
    /// decrypted with the old password (a wrong one fails its CRC and is refused) and written back
    /// encrypted with the new one; an empty password means the default key.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MxPasswordService : IPasswordService, ICommunicationRequiredService
    {
        public MxPasswordService(MxDeviceCommunication communication)
        {
            Communication = communication;
        }

        public string Name => nameof(MxPasswordService);

        [DataMember]
        public MxDeviceCommunication Communication { get; set; }

        public string CurrentSessionPassword { get; set; }

        public SecureString CurrentSessionPasswordSecured
        {
            set
            {
                var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
                try
                {
                    CurrentSessionPassword = Marshal.PtrToStringUni(pointer);
                }
                finally
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(pointer);
                }
            }
        }

        /// <summary>
        /// One identification string of the device: 16 registers, two characters a register.
        /// </summary>
        public int MaxPasswordLength => DeviceModbusConnection.StringLength * 2;

        public async Task UpdatePassword(string newPassword, string oldPassword)
        {
            try
            {
                var connection = new DeviceModbusConnection(await Communication.GetModbusMaster(), Communication.ModbusAddress);
                try
                {
                    byte[] program;
                    try
                    {
                        program = CryptoHelper.Decrypt(await connection.ReadProgramAsync(CancellationToken.None), oldPassword);
                    }
                    catch (CryptographicException e)
                    {
                        throw new ArgumentException(Resources.PasswordResetErrorWrongCurrentPassword, nameof(oldPassword), e);
                    }

                    await connection.WriteProgramAsync(CryptoHelper.Encrypt(program, newPassword));
                    CurrentSessionPassword = newPassword;
                }
                finally
                {
                    Communication.ReleaseModbusMaster();
                }
            }
            catch (Exception e) when (e is SocketException || e is System.IO.IOException || e is InvalidOperationException)
            {
                throw new DeviceOfflineException(Communication.Address, e);
            }
        }
    }
}

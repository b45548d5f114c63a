/*
 * A device service that changes the device password given the old one. It holds the session
 * password as plain or secured text and states the maximum length.
 */
using System.Security;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
    public interface IPasswordService : IDeviceService
    {
        Task UpdatePassword(string newPassword, string oldPassword);
        string CurrentSessionPassword { get; set; }
        SecureString CurrentSessionPasswordSecured { set; }
        int MaxPasswordLength { get; }
    }
}

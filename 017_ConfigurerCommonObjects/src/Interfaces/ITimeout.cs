/*
 * An editable timeout value with a validity flag and change notification, committed through
 * SaveChanges.
 */
using System.ComponentModel;

namespace Configurer.CommonObjects.Interfaces
{
    public interface ITimeout
    {
        int Value { get; set; }
        bool IsValid { get; set; }

        event PropertyChangedEventHandler PropertyChanged;

        void SaveChanges();
    }
}

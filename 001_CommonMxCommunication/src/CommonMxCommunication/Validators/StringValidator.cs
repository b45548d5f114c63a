using System.Runtime.Serialization;
using Configurer.CommonObjects.DataValidators;

namespace CommonMxCommunication.Validators
{
    /// <summary>
    /// Length check of an Mx string parameter, saved with the project.
    /// </summary>
    [DataContract]
    public class StringValidator : BaseStringValidator
    {
        public StringValidator(int valueSize) : base(valueSize)
        {
        }
    }
}

/*
 * Option carrying an arbitrary id object. Two instances are equal when their ids are equal by
 * object.Equals, two null ids included, and a null id hashes to 0. Name is a constant and is not
 * serialized.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.Options
{
    [DataContract]
    public class AdditionalIdOption : IOption
    {
        [DataMember]
        public object Id { get; private set; }

        public AdditionalIdOption(object id)
        {
            Id = id;
        }

        public override bool Equals(object obj)
        {
            var anotherAdditionalIdOption = obj as AdditionalIdOption;
            return anotherAdditionalIdOption != null && Equals(anotherAdditionalIdOption);
        }

        protected bool Equals(AdditionalIdOption other)
        {
            return Equals(Id, other.Id);
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }

        public string Name { get { return "AdditionalIdOption"; } }
    }
}

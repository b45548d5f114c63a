/*
 * Describes a communication channel by title, an opaque id and a priority that defaults to 255.
 */
using System.IO.Ports;
using System.Management;
using Jalmenex.Common.Tools.Logging;

namespace Configurer.CommonObjects.CommunicationClasses
{
    public class CommunicationChannel
    {
        private readonly string _title;

        public CommunicationChannel(string title, object id, byte priority = 255)
        {
            _title = title;
            Priority = priority;
            Id = id;
        }

        public string Title { get { return _title; } }

        public object Id { get; private set; }

        public byte Priority { get; private set; }

        /// <summary>
        /// Two channels are equal when their titles match, and Id and Priority are ignored.
        /// GetHashCode uses the same title, so hashed collections stay consistent with this rule.
        /// </summary>
        public override bool Equals(object obj)
        {
            var c = obj as CommunicationChannel;
            if (c == null)
                return false;
            return _title == c.Title;
        }

        public override int GetHashCode()
        {
            return _title.GetHashCode();
        }
    }
}

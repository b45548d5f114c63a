/*
 * Defines the communication identity for attributes: an id and a list of known types.
 */
using System;
using System.Collections.Generic;

namespace Configurer.CommonObjects.CommunicationClasses
{
    public interface IAttributesCommunication
    {
        object Id { get; }
        List<Type> KnownTypes { get; }
    }
}

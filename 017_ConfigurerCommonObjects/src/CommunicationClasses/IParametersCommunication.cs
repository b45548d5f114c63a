/*
 * Defines the communication identity for parameters: an id and a list of known types.
 */
using System;
using System.Collections.Generic;

namespace Configurer.CommonObjects.CommunicationClasses
{
    public interface IParametersCommunication
    {
        object Id { get; }
        List<Type> KnownTypes { get; }
    }
}

/*
 * Empty abstract Node subclass that the container-style tree types derive from.
 */
using System;
using System.Runtime.Serialization;

namespace Calibration.Configuration.CalibrationTree.Base
{
    [Serializable]
    [DataContract]
    public abstract class Catalog : Node
    {
    }
}

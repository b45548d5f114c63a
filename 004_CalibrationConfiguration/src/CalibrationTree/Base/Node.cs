/*
 * Empty serializable abstract root class for the calibration tree's element types.
 */
using System;
using System.Runtime.Serialization;

namespace Calibration.Configuration.CalibrationTree.Base
{
    [Serializable]
    [DataContract]
    public abstract class Node
    {
    }
}

/*
 * Channel setting subtype with no members of its own, only the inherited Parameter fields and
 * type.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class SensorTimeout : ChannelSetting
    {
    }
}

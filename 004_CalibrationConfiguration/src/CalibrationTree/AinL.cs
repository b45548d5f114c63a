/*
 * Declares a serializable channel-setting type that adds no members to ChannelSetting.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class AinL : ChannelSetting
    {
    }
}

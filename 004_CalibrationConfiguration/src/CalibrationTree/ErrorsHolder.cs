/*
 * Parameter subtype with no members of its own, which Signal uses as its errors register.
 */
using System;
using System.Runtime.Serialization;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class ErrorsHolder : Parameter
    {
    }
}

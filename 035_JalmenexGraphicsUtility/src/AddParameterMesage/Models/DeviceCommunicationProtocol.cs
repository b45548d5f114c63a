/*
 * Declares four protocol choices: Modbus, Hart, Jalmenex and Autodetect.
 */
namespace Jalmenex.GraphicsUtility.AddParameterMesage.Models;

public enum DeviceCommunicationProtocol
{
    Modbus,
    Hart,
    Jalmenex,
    Autodetect
}

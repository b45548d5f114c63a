/*
 * Turns a device-map Modbus register into a configuration Parameter named after its register type,
 * with read and write commands carried across by enum name and the register address computed for
 * one indexed instance, optionally attaching node options.
 */
using System;
using System.Collections.Generic;
using Calibration.Configuration.Communications;
using Calibration.Configuration.NodeOptions;
using Calibration.Configuration.TreeNodes;
using Calibration.DeviceMap.Models.Communication;

namespace CalibrationCaseToolMx210.ViewModels
{
    internal static class RegistryExtension
    {
        public static Parameter RegistryToParameter(this ModbusRegister reg, int id, int parId, object defValue, int regIdx, IList<NodeOption> noLst = null)
        {
            // The address is BaseAddress plus regIdx steps, cut to 16 bits: base 0x100, step 2,
            // index 3 gives 0x106. Enum.Parse throws if a command name has no match in the target
            // enum.
            var par = new Parameter(id, parId, string.Empty)
            {
                Name = reg.RegisterType.ToString(),
                ValueType = reg.ValueType,
                DesiredView = reg.DesiredView,
                DefaultValue = defValue,
                Communication = new ModbusCommunication
                {
                    // The map's command enums number the commands otherwise: mapped by name.
                    ModbusReadCommand = (Calibration.Configuration.Communications.ModbusReadCommand)Enum.Parse(typeof(Calibration.Configuration.Communications.ModbusReadCommand), reg.ModbusReadCommand.ToString()),
                    ModbusWriteCommand = (Calibration.Configuration.Communications.ModbusWriteCommand)Enum.Parse(typeof(Calibration.Configuration.Communications.ModbusWriteCommand), reg.ModbusWriteCommand.ToString()),
                    Register = (ushort)(reg.BaseAddress + regIdx * reg.StepAddress),
                    Length = reg.Length
                }
            };
            // A null option list leaves the parameter's options as the constructor set them.
            if (noLst != null)
            {
                par.Options.AddRange(noLst);
            }
            return par;
        }
    }
}

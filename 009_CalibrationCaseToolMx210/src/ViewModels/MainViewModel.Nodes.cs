/*
 * Builds the flat list of tree nodes for a calibration service. Parents are linked by TreeId, and
 * catalogs are added before their children. Register nodes depend on GetRows having built a row
 * with the same direction and parameter ids, whose selected sensor fills the EQL node.
 */
using System.Collections.Generic;
using System.Linq;
using Calibration.Configuration.Services;
using Calibration.Configuration.TreeNodes;
using Calibration.DeviceMap.DataTypes;
using Calibration.DeviceMap.Models.Communication;

namespace CalibrationCaseToolMx210.ViewModels
{
    public partial class MainViewModel
    {
        /// <summary>
        /// The case tree: a catalog per calibrated direction, under it a catalog per calibrated
        /// parameter, and under that the device values the runtime uses, made from the map's
        /// registers: the signal and the chosen sensor range (EQL) at the channel's index, and each
        /// coefficient (Incline, Offset) at the index the map gives it.
        /// </summary>
        private IEnumerable<Node> GetCalibrationNodes(CalibrationService service)
        {
            var nodes = new List<Node>();
            // No service gives an empty tree.
            if (service == null)
            {
                return nodes;
            }

            // Registers that are not Modbus are dropped; a map without registers yields only
            // catalog nodes.
            var registers = _devMap.Registers?.OfType<ModbusRegister>().ToList() ?? new List<ModbusRegister>();
            foreach (var device in service.Devices)
            {
                // Parent id 0 marks a top-level catalog.
                var catalogDevice = new CatalogDevice(nodes.GetNextId(), 0) {Name = device.Direction.ToString(), CalibrationDevice = device};
                nodes.Add(catalogDevice);
                foreach (var parameter in device.Parameters)
                {
                    var catalogParameter = new CatalogParameter(nodes.GetNextId(), catalogDevice.TreeId)
                    {
                        Name = parameter.Configuration.Name,
                        CalibrationParameter = parameter
                    };
                    nodes.Add(catalogParameter);

                    // First throws if no device of this direction has a group named after the
                    // parameter.
                    var group = _devMap.Devices.Where(d => d.Direction == device.Direction.ToString())
                        .SelectMany(d => d.ParameterGroups).First(g => g.Name == parameter.Configuration.Name);
                    // Throws if no grid row matches, so the rows must be built before the nodes.
                    var row = CalibrationContent.Rows.First(r => r.Direction.Id == device.Direction.ToString() && r.Parameter.Id == group.Name);
                    // The channel is the number of the group's first parameter, or 0 when the
                    // group has none.
                    var channel = group.Parameters?.FirstOrDefault()?.Number ?? 0;

                    foreach (var register in registers.Where(r => r.RegisterType == TypeRegister.Signal))
                    {
                        nodes.Add(register.RegistryToParameter(nodes.GetNextId(), catalogParameter.TreeId, null, channel));
                    }

                    foreach (var register in registers.Where(r => r.RegisterType == TypeRegister.EQL))
                    {
                        // The EQL node carries the sensor currently chosen in the row, so later
                        // changes to the choice are not reflected until the nodes are rebuilt.
                        nodes.Add(register.RegistryToParameter(nodes.GetNextId(), catalogParameter.TreeId, row.SensorType.SelectedId, channel));
                    }

                    foreach (var coefficient in group.Parameters ?? Enumerable.Empty<Calibration.DeviceMap.Models.Parameter>())
                    {
                        // Register and coefficient types are compared by name across two enums: a
                        // coefficient typed Incline matches every register typed Incline.
                        foreach (var register in registers.Where(r => r.RegisterType.ToString() == coefficient.Type.ToString()))
                        {
                            nodes.Add(register.RegistryToParameter(nodes.GetNextId(), catalogParameter.TreeId, null, coefficient.Number));
                        }
                    }
                }
            }

            return nodes;
        }
    }
}

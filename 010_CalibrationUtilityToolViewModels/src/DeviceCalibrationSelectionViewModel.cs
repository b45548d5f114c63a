/*
 * Handles device calibration. It builds a DeviceCalibration entity from the device name and the
 * normalized protocol name, with an empty caption, and loads its cases once in the constructor.
 */
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.Type;
using CalibrationUtilityTool.Interaction;
using CalibrationUtilityTool.Common;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace CalibrationUtilityTool.ViewModels.CalibrationSelectionViewModels
{
  [POCOViewModel]
  public class DeviceCalibrationSelectionViewModel : BaseCalibrationSelectionViewModel
  {
    public DeviceCalibrationSelectionViewModel(ILoadCases loader, Device device) : base(loader)
    {

      var protocolName = CalibrationEntityHelper.NormalizeProtocolName(device.DeviceCommunication.ProtocolName);

      // Unlike the container case, the protocol name is normalized first.
      var entity = new CalibrationEntity(TypeCalibrationEntity.DeviceCalibration, device.DeviceName, protocolName, string.Empty);
      
      LoadCases(entity);
    }
  }
}

/*
 * Picks the selection view model for a device by its calibration entity type. It creates the
 * matching subclass through ViewModelSource so that its virtual properties raise change
 * notifications.
 */
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.Type;
using DevExpress.Mvvm.POCO;
using CalibrationUtilityTool.Common;

namespace CalibrationUtilityTool.ViewModels.CalibrationSelectionViewModels
{
  public static class FactoryCalibrationSelectionViewModel
  {
    public static BaseCalibrationSelectionViewModel GetInstance(ILoadCases loader, Device device)
    {
      var type = CalibrationEntityHelper.ToTypeCalibrationEntity(device);
      BaseCalibrationSelectionViewModel result = null;
      switch (type)
      {
        case TypeCalibrationEntity.DeviceCalibration:
          result = ViewModelSource.Create(() => new DeviceCalibrationSelectionViewModel(loader, device));
          break;
        case TypeCalibrationEntity.Container:
          result = ViewModelSource.Create(() => new ContainerCalibrationSelectionViewModel(loader, device));
          break;
      }

      // For any other entity type, result stays null, so callers must handle a null return.
      return result;
    }
  }
}

/*
 * Splits a calibration case into input and output sides. Each side is a DirectionCaseViewModel
 * built from the same configuration and map. The class combines the validity of both sides and
 * pushes the editing flag to each.
 */
using Calibration.Configuration;
using Calibration.Configuration.TreeNodes;
using Calibration.DeviceMap;
using CalibrationCaseToolMx210.ViewModels.Additional;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace CalibrationCaseToolMx210.ViewModels
{
  [POCOViewModel]
  public class CaseViewModel
  {
    public CaseViewModel(ConfigurationCase config, ConfigurationMap map)
    {
      // ViewModelSource.Create builds POCO proxies so their virtual properties raise change
      // notifications.
      InputStrategies = ViewModelSource.Create(() => new DirectionCaseViewModel(config, map, TypeDirectionIO.Input));
      OutputStrategies = ViewModelSource.Create(() => new DirectionCaseViewModel(config, map, TypeDirectionIO.Output));
    }

    public virtual DirectionCaseViewModel InputStrategies { get; set; }
    public virtual DirectionCaseViewModel OutputStrategies { get; set; }

    public virtual bool IsValid
    {
      // Valid only when both directions are valid, and both must be non-null here.
      get { return InputStrategies.IsValid && OutputStrategies.IsValid; }
    }

    public void SetEditung(bool editing)
    {
      if (InputStrategies != null) InputStrategies.Editing = editing;
      if (OutputStrategies != null) OutputStrategies.Editing = editing;
    }
  }
}

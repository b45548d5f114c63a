/*
 * Provides a calibration case editor plug-in. CalibrationCaseToolModule is exported through MEF
 * with TypeName metadata and builds one CalibrationCaseTool per CreateCaseTool call. Each tool
 * creates a DevExpress POCO MainViewModel from the case configuration and map, and binds it as the
 * DataContext of a new MainView. The tool then forwards configuration, validity and editing-state
 * requests to that view model.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Calibration.Configuration;
using Calibration.DeviceMap;
using CalibrationUtilityTool.CommonObject.CalibrationCases;
using CalibrationUtilityTool.CommonObject.DeviceMap;
using CalibrationCaseToolMx210.ViewModels;


namespace CalibrationCaseToolMx210
{
  internal class CalibrationCaseTool : ICalibrationCaseTool, ICalibrationPlg
  {
    public ContentControl View { get; }
    public INotifyPropertyChanged ViewModel { get; }

    public ConfigurationCase GetConfiguration()
    {
      // Yields null rather than throwing when ViewModel is not a MainViewModel.
      return (ViewModel as MainViewModel)?.GetConfiguration();
    }

    public void SetEditing(bool editing)
    {
      ((MainViewModel) ViewModel).SetEditing(editing);
    }

    public bool IsValid
    {
      // Reports false when there is no MainViewModel.
      get { return (ViewModel as MainViewModel)?.IsValid ?? false; }
    }

    public CalibrationCaseTool(object parentVm, ConfigurationCase caseConfig, ConfigurationMap map)
    {
      // The view model is built first so the view can receive it as DataContext.
      ViewModel = DevExpress.Mvvm.POCO.ViewModelSource.Create(() => new MainViewModel(caseConfig, map)) as INotifyPropertyChanged;
      View = new Views.MainView() {DataContext = ViewModel};
    }
  }


  [Export(typeof(ICalibrationCaseToolModule))]
  [ExportMetadata("TypeName", "CalibrationCaseToolMx210")]
  public class CalibrationCaseToolModule : ICalibrationCaseToolModule
  {
    public string Title
    {
      get { return Properties.Resources.CalibrationCaseToolName; }
    }

    public ICalibrationCaseTool CreateCaseTool(object parent, ConfigurationCase config, IConfigurationMap map)
    {
      // The `as` cast passes null for any IConfigurationMap that is not a ConfigurationMap.
      return new CalibrationCaseTool(parent, config, map as ConfigurationMap);
    }
  }
}

/*
 * Shared base for the calibration selection view models. Subclasses build a CalibrationEntity and
 * pass it to LoadCases, which fetches the case headers from the loader and picks a starting case.
 * UIDisabled is passed through from the loader's own change notifications.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CalibrationUtilityTool.Common;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.CalibrationCases;
using CalibrationUtilityTool.CommonObject.Type;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace CalibrationUtilityTool.ViewModels.CalibrationSelectionViewModels
{
  [POCOViewModel]
  public abstract class BaseCalibrationSelectionViewModel
  {
    protected ILoadCases _loader;

    protected BaseCalibrationSelectionViewModel(ILoadCases loader)
    {
      _loader = loader;
      ((INotifyPropertyChanged)_loader).PropertyChanged += (sender, args) =>
      {
        if (args.PropertyName == "UIDisabled")
        {
          this.RaisePropertyChanged(e => e.UIDisabled);
        }
      };
    }

    public virtual int? CaseSelected { get; set; }

    public virtual ReadOnlyCollection<IConfigurationCaseHeader> CaseItems { get; private set; }

    public virtual CalibrationEntity CalibrationEntity { get; set; }

    protected void LoadCases(CalibrationEntity entity)
    {
      CalibrationEntity = entity;
      CaseItems = _loader.LoadCases(entity);
      // The case whose name matches the last selected case saved in settings wins, else the first
      // case is used. For example, cases A(1) and B(2) with B saved give 2, no match gives 1, and
      // an empty list gives null.
      CaseSelected = CaseItems.FirstOrDefault(e => e.Name == Properties.Settings.Default.LastSelectedCase)?.Id ??
                     CaseItems.FirstOrDefault()?.Id;
    }

    /// <summary>
    /// Requires the loader to be a CalibratorViewModel, and the value is read again on each access.
    /// </summary>
    public bool UIDisabled => ((CalibratorViewModel) _loader).UIDisabled;
  }
}

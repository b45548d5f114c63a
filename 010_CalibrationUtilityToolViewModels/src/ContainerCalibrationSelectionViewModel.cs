/*
 * Offers container-based calibration. It fills the container list from the device's container
 * service. Each change of the selected container builds a Container CalibrationEntity and reloads
 * cases through the base class.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.Services;
using CalibrationUtilityTool.CommonObject.Type;
using FenleLix.Localization.Properties;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace CalibrationUtilityTool.ViewModels.CalibrationSelectionViewModels
{
  [POCOViewModel]
  public class ContainerCalibrationSelectionViewModel: BaseCalibrationSelectionViewModel
  {
    private readonly Device _device;

    public ContainerCalibrationSelectionViewModel(ILoadCases loader, Device device)
      : base(loader)

    {
      _device = device;
      Identities = device.DeviceCommunication.GetService<ICalibrationContainerService>().Containers.Select(e => e.Value)
        .ToList()
        .AsReadOnly();

      // If the service reports no containers, one placeholder with id 0 and a localized
      // unknown-container caption keeps the list non-empty.
      if (!Identities.Any())
      {
        Identities = new ReadOnlyCollection<CalibrationContainer>(new []{new CalibrationContainer(0, Resources.CaseManagerUnknownСontainerNameTxt)});
      }

      // Through the generated POCO proxy this assignment triggers OnIdentitySelectedChanged, so
      // cases load during construction.
      IdentitySelected = Identities.FirstOrDefault()?.Id;
    }

    public virtual int? IdentitySelected { get; set; }

    /// <summary>
    /// Runs by POCO naming convention when IdentitySelected changes. A null selection maps to
    /// container id 0 and an empty caption.
    /// </summary>
    protected void OnIdentitySelectedChanged()
    {
      var entity = new CalibrationEntity(TypeCalibrationEntity.Container, ExtensionContainer.ContainerIdToString(IdentitySelected ?? 0),
        _device.DeviceCommunication.ProtocolName,
        IdentitySelected.HasValue ? Identities.FirstOrDefault(i => i.Id == IdentitySelected.Value)?.Caption : string.Empty);
      LoadCases(entity);
    }

    public virtual ReadOnlyCollection<CalibrationContainer> Identities { get; set; }
  }
}

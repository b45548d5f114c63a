/*
 * Assembles a calibration case configuration from three child view models, channel, case and
 * calibration, all built over the same case configuration and device map. SetEditing and IsValid
 * pass through to all three children. GetConfiguration copies device and protocol from the stored
 * configuration, adds a tooltip, a sort order, the calibration parameter service and nodes built
 * for it. GetAccessCode packs device, channel and parameter numbers into one integer.
 */
using System.Linq;
using Calibration.Configuration;
using Calibration.Configuration.Services;
using Calibration.DeviceMap;
using CalibrationCaseToolMx210.ViewModels.Additional;
using CalibrationUtilityTool.CommonResources.ViewModel;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace CalibrationCaseToolMx210.ViewModels
{
    /// <summary>
    /// ViewModel для главной страницы
    /// </summary>
    [POCOViewModel]
    public partial class MainViewModel : MainViewModelBase
    {
        private const ushort caibrationAccessRegistry = 0xF0B0;
        private const ushort caibrationValueRegistry = 0xF0B2;

        private readonly ConfigurationCase _caseConfig;
        private readonly ConfigurationMap _devMap;

        public MainViewModel(ConfigurationCase caseConfig, ConfigurationMap map)
        {
            _caseConfig = caseConfig;
            _devMap = map;
            // The children are made through ViewModelSource.Create so the DevExpress POCO runtime
            // generates their bindable subclasses; the calibration child also gets this view
            // model.
            ChannelContent = ViewModelSource.Create(() => new ChannelViewModel(_caseConfig, map));
            CaseContent = ViewModelSource.Create(() => new CaseViewModel(_caseConfig, map));

            CalibrationContent = ViewModelSource.Create(() => new CalibrationViewModel(this, _caseConfig, map));
        }

        public void SetEditing(bool editing)
        {
            ChannelContent.SetEditung(editing);
            CaseContent.SetEditung(editing);
            CalibrationContent.SetEditung(editing);
        }

        /// <summary>
        /// A missing child counts as invalid instead of throwing.
        /// </summary>
        public bool IsValid => ChannelContent?.IsValid == true && CaseContent?.IsValid == true && CalibrationContent?.IsValid == true;
        #region View Models
        public virtual ChannelViewModel ChannelContent { get; protected set; }
        public virtual CaseViewModel CaseContent { get; protected set; }
        public virtual CalibrationViewModel CalibrationContent { get; protected set; }
        #endregion
        #region Get Tooltip
        /// <summary>
        /// Builds an input section, then an output section, each only when that direction is
        /// checked: a header with the direction label, selected strategy name and check point
        /// count, then a line of checked parameters joined by spaces. For example, parameters A and
        /// B, where B's row has sensor type Pt100, give the line "A B[Pt100]".
        /// </summary>
        private string GetTooltip()
        {
            var toolTip = string.Empty;
            if (ChannelContent.InputDirectionChannel.Checked)
            {
                toolTip = string.IsNullOrEmpty(toolTip) ? $"{Properties.Resources.InputTxt}: {CaseContent.InputStrategies.SelectedStrategy?.Name}({CalibrationContent.CheckPointCount} {Properties.Resources.Points})" : toolTip + $"\n{Properties.Resources.InputTxt}: {CaseContent.InputStrategies.SelectedStrategy?.Name}({CalibrationContent.CheckPointCount} {Properties.Resources.Points})";
                // The header was just assigned, so this always appends after a newline; the sensor
                // type comes from the first calibration row with the parameter's Id, and no row or
                // selection adds nothing.
                toolTip = string.IsNullOrEmpty(toolTip) ? string.Join(" ",
                    ChannelContent.InputDirectionChannel.Parameters.Where(e => e.Checked).Select(e => 
                        GetTooltipParameterName(e)+
                        GetTooltipSensorType(CalibrationContent.Rows.FirstOrDefault(r => r.Parameter.Id == e.Id)?.SensorType.SelectedItem?.Name))) : 
                        toolTip + "\n" + string.Join(" ",
                    ChannelContent.InputDirectionChannel.Parameters.Where(e => e.Checked).Select(e => 
                        GetTooltipParameterName(e)+
                        GetTooltipSensorType(CalibrationContent.Rows.FirstOrDefault(r => r.Parameter.Id == e.Id)?.SensorType.SelectedItem?.Name)));
            }
            if (ChannelContent.OutputDirectionChannel.Checked)
            {
                toolTip = string.IsNullOrEmpty(toolTip) ? $"{Properties.Resources.OutputTxt}: {CaseContent.OutputStrategies.SelectedStrategy?.Name}({CalibrationContent.CheckPointCount} {Properties.Resources.Points})" : toolTip + $"\n{Properties.Resources.OutputTxt}: {CaseContent.OutputStrategies.SelectedStrategy?.Name}({CalibrationContent.CheckPointCount} {Properties.Resources.Points})";
                toolTip = string.IsNullOrEmpty(toolTip) ? string.Join(" ",
                    ChannelContent.OutputDirectionChannel.Parameters.Where(e => e.Checked).Select(e => 
                        GetTooltipParameterName(e)+
                        GetTooltipSensorType(CalibrationContent.Rows.FirstOrDefault(r => r.Parameter.Id == e.Id)?.SensorType.SelectedItem?.Name))) : 
                        toolTip + "\n" + string.Join(" ",
                    ChannelContent.OutputDirectionChannel.Parameters.Where(e => e.Checked).Select(e => 
                        GetTooltipParameterName(e)+
                        GetTooltipSensorType(CalibrationContent.Rows.FirstOrDefault(r => r.Parameter.Id == e.Id)?.SensorType.SelectedItem?.Name)));
            }

            return toolTip;
        }
        /// <summary>
        /// Shows Name when Id equals Type, otherwise the Type itself.
        /// </summary>
        private string GetTooltipParameterName(СalibrationParameterViewModel e)
        {
            return e.Id == e.Type ? e.Name : e.Type;
        }
        
        private string GetTooltipSensorType(string name)
        {
            // Null when there is no sensor name; C# concatenation then leaves just the parameter
            // name.
            return !string.IsNullOrEmpty(name) ? "[" + name + "]" : null;
        }
        #endregion

        public ConfigurationCase GetConfiguration()
        {
            var conf = ConfigurationCase.CreateCase();
            conf.Dev = _caseConfig.Dev;
            conf.ProtocolType = _caseConfig.ProtocolType;
            conf.Tooltip = GetTooltip();
            // Cases with the MeasurementMeans strategy in either direction get order 100, all
            // others 500.
            conf.Order = (CaseContent.InputStrategies.SelectedStrategy?.Id == "MeasurementMeans" ||
                          CaseContent.OutputStrategies.SelectedStrategy?.Id == "MeasurementMeans")
                ? 100
                : 500;

            conf.Services.Add(CalibrationContent.GetCalibrationParameterService());
            // Nodes are built for the first CalibrationService in the list, or for null if the
            // added service is not one.
            conf.Nodes.AddRange(GetCalibrationNodes(conf.Services.OfType<CalibrationService>().FirstOrDefault()));
            return conf;
        }
        private int GetAccessCode(int dev, int ch, int pr)
        {
            // Layout: 0x1326 in the upper 16 bits, device in bits 10–15, channel in bits 5–9,
            // parameter in bits 0–4; the masks keep fields from overlapping. Dev 2, ch 3, pr 4
            // gives 0x13260000 + 0x800 + 0x60 + 4 = 0x13260864; dev 66 masks to 2.
            const int order = 0x1326 << 16;
            var devCode = (dev & 0x3F) << 10;
            var chCode = (ch & 0x1F) << 5;
            var prCode = (pr & 0x1F);
            return order + devCode + chCode + prCode;
        }
    }
}

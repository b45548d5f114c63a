/*
 * Abstract grid that handles each change of the current row. It restores the presets of the row
 * being left and applies presets to the row being entered. It also carries instruction texts, the
 * case type and a scheme image.
 */
using System.Windows.Media;

namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
	using DevExpress.Mvvm.DataAnnotations;

	[POCOViewModel]
	public abstract class GridViewModel : GridViewModelBase
	{
		public string BeginCalibrationInstructionText { get; set; }
		public string EndCalibrationInstructionText { get; set; }
		public string CalibrationCaseType { get; set; }
		public virtual ImageSource Scheme { get; set; }

		
		protected override void BeforeCurrentRowChanged(GridRowViewModelBase value)
		{
			// The outgoing row restores its presets and loses its signal and measured value; its
			// coefficients are nulled only if its status is still Empty.
			if (value is GridRowViewModel)
			{
				GridRowViewModel grid = (GridRowViewModel)value;
				grid.RestorePreset();
				grid.Signal.SetSignal(null);
				grid.MeasuringValue.MeasuringValue = null;
				if (grid.CalibrationStatus.Status == CalibrationStatus.Empty)
				{
					foreach (CalibrationViewModel parameter in grid.CalibrationParameters)
					{
						parameter.SetNull(); 
					} 
				}
			}
		}

		protected override void AfterCurrentRowChanged(GridRowViewModelBase value)
		{
			// The new row must be a GridRowViewModel or null; a row is logged by number, then
			// receives its presets and a selection notification.
			if (value != null)
			{
				Jalmenex.Common.Tools.Logging.JalmenexLogging.LogTraceMessage(GetType(), "SetCurrentRow",((GridRowViewModel)value).Number.ToString(), Properties.Resources.LogCalibrationChannelChanged);
			}
			((GridRowViewModel)value)?.SetPreset();
			((GridRowViewModel)value)?.SetSelectedNotification();
		}
	}
}

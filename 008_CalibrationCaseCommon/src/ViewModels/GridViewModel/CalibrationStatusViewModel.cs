/*
 * Holds a grid row's calibration status and derives from it which actions are allowed, a display
 * text and a reset button model. Status is virtual on a POCO view model, so DevExpress calls
 * OnStatusChanged after each change. That call refreshes StatusTxt and the button's Visible flag.
 * The constructor calls it once so the initial status is shown as well.
 */
using CalibrationCaseCommon.Converters;
using CalibrationCaseCommon.Properties;
using Jalmenex.UI.Framework.Converters;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.DataAnnotations;
using UIThemes;

namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
	[POCOViewModel]
	public class CalibrationStatusViewModel
	{
		public CalibrationStatusViewModel(IDelegateCommand resetCommand)
		{
			Reset = ViewModelSource.Create(() => new GridButtonViewModel
												{
													Visible = CanReset,
													Command = resetCommand,
													ImageSource = new BitmapToImageSourceConverter().Convert(Icons16Pixel.Restore, null, null, System.Globalization.CultureInfo.CurrentCulture) as System.Windows.Media.ImageSource,
													Tooltip = Resources.CalibrationGridColumnStatusReset_Txt
												});
			OnStatusChanged();
		}

		public GridButtonViewModel Reset { get; set; }

		public virtual CalibrationStatus Status { get; set; }

		public bool CanReset
		{
			// Reset is offered for every status except Empty and InFixation.
			get { return (Status != CalibrationStatus.Empty && Status!=CalibrationStatus.InFixation); }
		}

		public bool CanInput
		{
			get { return Status == CalibrationStatus.Empty ||
						 Status == CalibrationStatus.InFixation ||
						 Status == CalibrationStatus.Calculated; }
		}

		public bool CanWrite
		{
			get { return Status == CalibrationStatus.Calculated || Status == CalibrationStatus.Error; }
		}

		protected void OnStatusChanged()
		{
			// The converter is given the whole view model rather than Status alone.
			StatusTxt = (string)new CalibrationStatusConverter().Convert(this, null, null, null);
			if (Reset != null)
			{
				Reset.Visible = CanReset;
			}
		}

		public virtual int PointNumber { get; set; }
		public virtual string StatusTxt { get; set; }
	}
}

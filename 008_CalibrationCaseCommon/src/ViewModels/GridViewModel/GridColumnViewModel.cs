/*
 * Describes one grid column for the view: its bound field, header, width or best fit, read-only
 * and hidden flags, settings and cell template name; both alignments start as Left.
 */
using System.Windows;

namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
	public class GridColumnViewModel
	{
		public GridColumnViewModel()
		{
			HContentAligment = HorizontalAlignment.Left;
			HHeaderContentAligment = HorizontalAlignment.Left;
		}
		public HorizontalAlignment HHeaderContentAligment { get; set; }
		public HorizontalAlignment HContentAligment { get; set; }
		public string FieldBinding { get; set; }
		public string Header { get; set; }
		public int Width { get; set; }
		public bool BestFit { get; set; }
		public bool ReadOnly { get; set; }
		public SettingsType Settings { get; set; }
		public string TemplateName { get; set; }
		public bool IsHide { get; set; }
	}
}

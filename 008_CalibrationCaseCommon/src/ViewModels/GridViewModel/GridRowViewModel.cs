/*
 * Abstract base for one calibration row. It attaches its checkpoints, signal, measured value and
 * coefficient view models to itself and turns checkpoint fix events into status changes. Once
 * every checkpoint is fixed, it computes K and B for each calibration through the injected
 * algorithm. Presets go through virtual hooks that do nothing by default; flags keep each hook
 * from running twice in one apply/restore cycle, and IsSuspend is true while they run. A reset
 * clears coefficients, checkpoints, signal and measured value and sets the status back to Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalibrationCalculation.Models;
using CalibrationCalculation.Interfaces;
using CalibrationUtilityTool.CommonObject;
using Jalmenex.Common.Tools.Logging;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.CodeView;

namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
	using Interface;
	using Calibration.Configuration.TreeNodes;
	using DevExpress.Mvvm.DataAnnotations;

	[POCOViewModel]
	public abstract class GridRowViewModel : GridRowViewModelBase
	{
		/// <summary>
		/// Volatile so a write on one thread is seen by reads on others; this class sets it true
		/// only while applying or restoring presets.
		/// </summary>
		private volatile bool _isSuspend;
		/// <summary>
		/// Set before the preset call, so a preset that throws is not retried until RestorePreset
		/// clears the flag.
		/// </summary>
		private bool PresetsApplied;
		/// <summary>
		/// Shared with SetDefCoefficient and cleared by both RestorePreset and
		/// OnCalibrationResetExecuted, so the default coefficients can be applied again after
		/// either.
		/// </summary>
		protected bool DefCoefficientApplied;

		public abstract bool IsMeasuringValid(bool checkpoinMeasuring);

		protected GridRowViewModel(int number, 
            IList<Parameter> genericParameters,
			IList<Parameter> valueParameters,
			IList<CalibrationViewModel> calibrations, 
            IList<CheckPointViewModel> checkPoints, 
            Device device, 
            ICalibrationCaseUi uiInteraction, 
            ICalibrationCalculation calcAlgorithm)
			: base(number, device, uiInteraction)
		{
			Algorithm = calcAlgorithm;
			GenericParameters = genericParameters;
			ValueParameters = valueParameters;

			Signal = ViewModelSource.Create(() => new SignalViewModel {ParentViewModel = this});
			MeasuringValue = ViewModelSource.Create(() => new MeasuringValueViewModel { ParentViewModel = this });
			checkPoints.ForEach(e =>
			{
				e.ParentViewModel = this;
				// Handlers look the sender up in CheckPoints and ignore events from checkpoints
				// that are not in this row's list.
				e.FixedChanged += (s, h) =>
				{
					CheckPointViewModel cp = CheckPoints.FirstOrDefault(p => p.Equals(s));
					if (cp != null)
					{
						OnCheckpointFixedChanged(cp.Index, cp.Fixed);
					}
				};
				e.FixedError += (s, h) =>
				{
					CheckPointViewModel cp = CheckPoints.FirstOrDefault(p => p.Equals(s));
					if (cp != null)
					{
						// NoSignal and SignalUnstable each write a trace and show a notification;
						// any other error type is ignored.
						if (h.Error == TypeFixedError.NoSignal)
						{
							JalmenexLogging.LogTraceMessage(GetType(), "CheckPoints.FixedError", "", Properties.Resources.LogCheckpointFixedErrorNoSignal);
							UiInteraction.ShowNotification(new CalibrationUtilityTool.CommonResources.ViewModel.NotificationViewModel(
								Properties.Resources.NotificationFixedCheckPointErrorTitle, Properties.Resources.NotificationFixedCheckPointErrorNoSignal, false));
						}
						else if (h.Error == TypeFixedError.SignalUnstable)
						{
							// For SignalUnstable the args are expected to be
							// UnstableFixedErrorEventArgs, whose Percent goes into the message
							// together with the checkpoint index.
							JalmenexLogging.LogTraceMessage(GetType(), "CheckPoints.FixedError", "", Properties.Resources.LogCheckpointFixedErrorSignalUnstable);
							UiInteraction.ShowNotification(new CalibrationUtilityTool.CommonResources.ViewModel.NotificationViewModel(
								Properties.Resources.NotificationFixedCheckPointErrorTitle, string.Format(Properties.Resources.NotificationFixedCheckPointErrorSignalUnstable, cp.Index, (h as UnstableFixedErrorEventArgs).Percent), false));
						}
					}
				};
			});
			
			CheckPoints = checkPoints;

			// With null or empty calibrations, the inherited CalibrationParameters keep their
			// current content.
			if (calibrations != null && calibrations.Any())
			{
				CalibrationParameters.Clear();
				CalibrationParameters.AddRange(calibrations);
                CalibrationParameters.ForEach(e => e.ParentViewModel = this);
			}
		}

		protected IList<Parameter> GenericParameters { get; }
		protected IList<Parameter> ValueParameters { get; }

		public SignalViewModel Signal { get; }
		public MeasuringValueViewModel MeasuringValue { get; }
		protected ICalibrationCalculation Algorithm { get; }

		public IList<CheckPointViewModel> CheckPoints { get; }

		public bool IsSuspend
		{
			get { return _isSuspend; }
			set { _isSuspend = value; }
		}

        public void SetSelectedNotification()
		{
			OnRowSelectedChanged();
		}

		/// <summary>
		/// Runs the generic preset once per cycle, and the default-coefficient preset only when the
		/// status is neither Empty nor Written.
		/// </summary>
		public void SetPreset()
		{
			try
			{
				IsSuspend = true;

				if (!PresetsApplied)
				{
					PresetsApplied = true;
					// Task.Run with .Result blocks the caller until the hook finishes; running the
					// hook on the thread pool keeps its awaits from needing the caller's context,
					// which would deadlock a blocked UI thread.
					var result = Task.Run(SetGenericPreset).Result;
				}
				if (!DefCoefficientApplied && 
					CalibrationStatus.Status != CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Empty && 
					CalibrationStatus.Status != CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Written)
				{
					DefCoefficientApplied = true;
					var result = Task.Run<bool>(() => SetDefCoefficientPreset()).Result;
				}
			}
            finally
			{
				IsSuspend = false;
			}
		}

		/// <summary>
		/// Unlike SetPreset, this method requires CanInput (Empty, InFixation or Calculated) and
		/// clears every coefficient before applying the defaults. It also keeps IsSuspend true for
		/// another 5000 ms after the preset completes.
		/// </summary>
		public async Task SetDefCoefficient()
		{
			try
			{
                IsSuspend = true;
				if (!DefCoefficientApplied && CalibrationStatus.CanInput)
				{
                    DefCoefficientApplied = true;
					CalibrationParameters.ForEach(cPar => cPar.SetNull());
	                await SetDefCoefficientPreset();	                
					await Task.Delay(5000);
				}
			}
			finally
			{
                IsSuspend = false;
            }
        }

		/// <summary>
		/// Undoes presets in the reverse order of SetPreset. Each flag is cleared only after its
		/// restore returns, so a restore that throws leaves its flag set and is retried on the next
		/// call.
		/// </summary>
		public void RestorePreset()
		{
			try
			{
				IsSuspend = true;

				if (DefCoefficientApplied)
				{
					var result = Task.Run(RestoreCoefficientPreset).Result;
					DefCoefficientApplied = false;
				}

				if (PresetsApplied)
				{
					var result = Task.Run(RestoreGenericPreset).Result;
					PresetsApplied = false;
				}
			}
			finally
			{
				IsSuspend = false;
			}
		}

		/// <summary>
		/// The four preset hooks report success without doing anything unless a subclass overrides
		/// them.
		/// </summary>
		protected virtual Task<bool> RestoreGenericPreset()
		{
			return Task.FromResult(true);
		}

		protected virtual Task<bool> RestoreCoefficientPreset()
		{
			return Task.FromResult(true);
		}

		protected virtual Task<bool> SetGenericPreset()
		{
			return Task.FromResult(true);
		}

		protected virtual Task<bool> SetDefCoefficientPreset()
		{
			return Task.FromResult(true);
		}
		
	    protected virtual void OnRowSelectedChanged()
		{
		}

		/// <summary>
		/// The default returns null rather than a completed task, so callers must allow for a null
		/// result.
		/// </summary>
		public virtual Task Polling(CancellationToken cancellationToken)
		{
			return null;
		}

		/// <summary>
		/// Fixing a checkpoint moves the status to InFixation and may complete the calculation.
		/// Unfixing returns the status to Empty only when no checkpoint stays fixed and the status
		/// is still InFixation. CalibrationResetExecute runs on every unfix.
		/// </summary>
		protected virtual void OnCheckpointFixedChanged(int idx, bool value)
		{
			if (value)
			{
				SetCalibrationStatus(CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.InFixation, idx);
				OnFixedCheckPoint();
                // Status has just changed, so the reset command is asked to query CanExecute
                // again.
                CalibrationStatus.Reset.Command.RaiseCanExecuteChanged();
            }
			else
			{
				if (CheckPoints.All(p => !p.Fixed) && CalibrationStatus.Status==CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.InFixation)
				{
					SetCalibrationStatus(CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Empty,idx);
				}
				CalibrationResetExecute();
			}
		}

		private void OnFixedCheckPoint()
		{
			// Nothing is computed until all checkpoints are fixed; a missing device or measured
			// value counts as 0.
			if (CheckPoints.All(p => p.Fixed))
			{
				List<CheckPoint> checkPoints = CheckPoints.Select(e => new CheckPoint { X = e.DeviceValue ?? 0, Y = e.MeasuringValue ?? 0 }).ToList();
				if (checkPoints.Count == 1)
				{
					// A single checkpoint is paired with the origin (0,0) so the calculation still
					// gets two points.
					checkPoints.Insert(0, new CheckPoint{ X = 0, Y = 0});
				}
				
			    string traceText = $"Algoritm:{Algorithm.GetType()},  CheckPoints:" +
			                       string.Join(",", checkPoints.Select(cp => $"[device={cp.X},measuring={cp.Y}]")) + ", ";
				foreach (CalibrationViewModel calibrationViewModel in CalibrationParameters)
			    {
					// Calibration Index n takes points n and n+1. With three points, Index 2 gets
					// the 2nd and 3rd; with one checkpoint, Index 1 gets (0,0) and that
					// checkpoint.
					var cList = checkPoints.Skip(calibrationViewModel.Index - 1).Take(2).ToList();
					var result = Algorithm.Calculation(cList);
					calibrationViewModel.K.Value = result.K;
			        calibrationViewModel.B.Value = result.B;
                    traceText += $"Calibration[{calibrationViewModel.Index}]:[K={result.K}],[B={result.B}]";
                    // traceText keeps growing, so each log entry repeats the results of the
                    // earlier calibrations.
                    JalmenexLogging.LogTraceMessage(GetType(), "OnFixedCheckPoint", traceText, Properties.Resources.LogCalculationCalibrationParameters);
				}

				SetCalibrationStatus(CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Calculated);
			}
		}

		protected override void OnCalibrationResetExecuted()
		{
			// Coefficients are rolled back and the coefficient preset restored before anything is
			// cleared; a row that is not selected also has its coefficients nulled and redrawn.
			CalibrationParameters.ForEach(coef => coef.RestorePrevious());
			var result = Task.Run(RestoreCoefficientPreset).Result;
			DefCoefficientApplied = false;
			if (!IsSelected)
			{
				CalibrationParameters.ForEach(coef =>
				{
					coef.SetNull();
					coef.UpdateUI();
				});
			}

			SetCalibrationStatus(CalibrationCaseCommon.ViewModels.GridViewModel.CalibrationStatus.Empty);
			// After the status drops to Empty, every checkpoint is unfixed and its value reset,
			// and signal and measured value are cleared.
			CheckPoints.ForEach(p =>
			{
				p.Fixed = false;
				p.ResetValue();
			});
			Signal.SetSignal(null);
			MeasuringValue.MeasuringValue = null;
            MeasuringValue.UpdateUI();
        }

    }
}

/*
 * Creates one input and one output direction channel from the same configuration and map, then
 * indexes both by direction name. Editing state and validity work through that dictionary, not
 * through the two properties, so replacing a property later does not affect either.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Calibration.Configuration;
using Calibration.Configuration.TreeNodes;
using Calibration.DeviceMap;
using CalibrationCaseToolMx210.ViewModels.Additional;
using CalibrationCaseToolMx210.Properties;


namespace CalibrationCaseToolMx210.ViewModels {
    [POCOViewModel]
    public class ChannelViewModel  {
        public ChannelViewModel(ConfigurationCase config, ConfigurationMap map) {
             
            InputDirectionChannel = ViewModelSource.Create(() => new DirectionChannelViewModel(config, map, TypeDirectionIO.Input));
            InputDirectionChannel.CheckedTxt = Resources.InputTxt + ":";
            OutputDirectionChannel  = ViewModelSource.Create(() => new DirectionChannelViewModel(config, map, TypeDirectionIO.Output));
            OutputDirectionChannel.CheckedTxt = Resources.OutputTxt + ":";

            // Keys come from each channel's Direction text. ToDictionary throws if both channels
            // report the same direction.
            Channels = new[] {InputDirectionChannel, OutputDirectionChannel}.ToDictionary(
                    k => k.Direction.ToString(),
                    v => v);
        }



        public Dictionary< string, DirectionChannelViewModel> Channels { get;  }

        /// <summary>
        /// Sets the same editing flag on every channel in the dictionary and skips null entries.
        /// </summary>
        public void SetEditung(bool editing) {
            foreach (var pair in Channels) {
                if (pair.Value != null)
                    pair.Value.Editing = editing;
            }
        }

        public virtual DirectionChannelViewModel InputDirectionChannel { get; set; }
        public virtual DirectionChannelViewModel OutputDirectionChannel { get; set; }
        
        public virtual bool IsValid {
            get {
                // A null channel counts as valid, so the result is false only when some channel
                // reports IsValid false.
                return Channels.All(ch => ch.Value?.IsValid ?? true);
            }
        }


    }
}

/*
 * Final page model of the firmware update. It shows a closing message and a list of extra command
 * buttons. Each AdditionalUpdateServiceCommand is wrapped in a POCO view model created through
 * ViewModelSource, with this page as its parent.
 */
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Messages;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    /// <summary>
    /// VM страницы пготового обновления
    /// </summary>
    [POCOViewModel]
    public class FirmwaveFinalPageViewModel : BaseFirmwaveContentViewModel, ISupportParentViewModel
    {
        public string FinalMessage { get; }

        public IEnumerable<AdditionalUpdateServiceCommandViewModel> Commands { get; }
        public FirmwaveFinalPageViewModel(object parentVm,string finalMessage,IEnumerable<AdditionalUpdateServiceCommand> commands)
        {
            ParentViewModel = parentVm;
            FinalMessage = finalMessage;
            // Select is deferred, so the wrappers are built each time Commands is enumerated, not
            // here. Each enumeration yields new view model instances.
            Commands = commands.Select(com => ViewModelSource.Create<AdditionalUpdateServiceCommandViewModel>(() => new AdditionalUpdateServiceCommandViewModel(this,com)));
        }

        #region Parent popup view model impl
        public object ParentViewModel { get; set; }

        private IServiceContainer _serviceContainer;

        /// <summary>
        /// Created on first access with this page as owner, then reused for every later access.
        /// </summary>
        public IServiceContainer ServiceContainer =>
            _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

        public virtual INotificationService NotificationService => ServiceContainer.GetService<INotificationService>();
        #endregion
    }
}

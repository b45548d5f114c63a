using System.IO;
using ReplicationUtilite.Views;

namespace ReplicationUtilite.ViewModels
{
    /// <summary>
    /// Приветствие: the project's description.
    /// </summary>
    public sealed class HelloViewModel : PageViewModel
    {
        private readonly IResourcesRepository _resourcesRepository;

        public HelloViewModel(IResourcesRepository resourcesRepository, PortSettingsPage nextPage) : base(nextPage)
        {
            _resourcesRepository = resourcesRepository;
        }

        public override string Title
        {
            get { return "Welcome"; }
        }

        /// <summary>The description as RTF.</summary>
        public Stream GetDescription()
        {
            return _resourcesRepository.GetAlgorithmDescription();
        }

        public override void Activate(IMainPresenter mainPresenter)
        {
            base.Activate(mainPresenter);
            mainPresenter.NextButtonEnabled = true;
        }
    }
}

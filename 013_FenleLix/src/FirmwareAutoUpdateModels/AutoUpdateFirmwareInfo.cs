/*
 * Holds one firmware entry for an auto-update list: its descriptive text, the NuGet package it
 * comes from, and three flags whose setters raise PropertyChanged so that bound views refresh. The
 * text properties and Package are plain auto-properties and notify nothing, so changes to them
 * after binding do not reach the view.
 */
using NuGet;
using JetBrains.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FenleLix.FirmwareAutoUpdateModels
{
    public class AutoUpdateFirmwareInfo : INotifyPropertyChanged
    {
        public string Category { get; set; }

        public string Name { get; set; }

        public string LocalizedName { get; set; }

        public string FirmwareVersion { get; set; }

        public string Description { get; set; }

        public IPackage Package { get; set; }

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        private bool _isInstalled;

        /// <summary>
        /// Stored apart from IsNotInstalled; setting one leaves the other unchanged, so each is set
        /// on its own.
        /// </summary>
        public bool IsInstalled
        {
            get { return _isInstalled; }
            set
            {
                _isInstalled = value;
                OnPropertyChanged(nameof(IsInstalled));
            }
        }

        private bool _isNotInstalled;

        public bool IsNotInstalled
        {
            get { return _isNotInstalled; }
            set
            {
                _isNotInstalled = value;
                OnPropertyChanged(nameof(IsNotInstalled));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event even when a setter writes the value it already had; with no subscribers
        /// the null check makes it a no-op.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

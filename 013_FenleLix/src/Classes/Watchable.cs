/*
 * Wraps one Parameter for the watch list: name, source, access flags and template key all come
 * from the parameter, and PropertyChanged tells the view when they change. The Value getter builds
 * a new object through the factory each time, while the setter only records the wish to write.
 * Parameter.ValueChanged is forwarded as a Value change, so a reading taken from the device
 * reaches the view without touching this class.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Configurer.CommonObjects.ConfigurationClasses;
using FenleLix.Factories;
using WatchCommonAccessLibrary;

namespace FenleLix.Classes
{
    /// <summary>
    /// A watched parameter of one device. Its value is built from the parameter on every read, so
    /// a read from the device shows at once; an edited value is kept in ValueToWrite until the
    /// communication writes it.
    /// </summary>
    public class Watchable : IWatchable
    {
        private readonly IWatchTypeValueFactory _factory;
        private string _source;
        private string _errorMessage;

        public Watchable(Parameter parameter, string source, IWatchableCommunication communication, IWatchTypeValueFactory factory)
        {
            Parameter = parameter;
            _source = source;
            Communication = communication;
            _factory = factory;
            // The lambda captures this, so the parameter keeps the watchable alive for as long as
            // it lives.
            Parameter.ValueChanged += (sender, args) => OnPropertyChanged(nameof(Value));
        }

        public Parameter Parameter { get; }

        public IValue ValueToWrite { get; set; }

        public string Name => Parameter.Name;

        /// <summary>
        /// A top-level parameter shows its plain name; a nested one shows its full name.
        /// </summary>
        public string FullName => Parameter.Parent == null ? Parameter.Name : Parameter.FullName;

        public string Source => _source;

        public IValue Value
        {
            get => _factory.CreateComplexValue(Parameter);
            set
            {
                // The parameter itself is left unchanged and Value is not notified, so the view
                // keeps the device's value until the parameter changes.
                ValueToWrite = value;
                OnPropertyChanged(nameof(ValueToWrite));
            }
        }

        /// <summary>
        /// Readable unless access is None or write-only; writable only for ReadWrite or Write. A
        /// read-only parameter is therefore readable but not writable.
        /// </summary>
        public bool CanRead => Parameter.AccessRights != AccessRights.None && Parameter.AccessRights != AccessRights.Write;

        public bool CanWrite => Parameter.AccessRights == AccessRights.ReadWrite || Parameter.AccessRights == AccessRights.Write;

        /// <summary>
        /// The template key of the value, as the parameter tree names it.
        /// </summary>
        public string DataTemplate
        {
            get
            {
                // Bin, Phone and Hex views take fixed keys; any other view falls back to the
                // parameter type's text plus "Template", so a type whose text is X gives
                // "XTemplate".
                switch (Parameter.DesiredView)
                {
                    case ElementDesiredView.Bin:
                        return "BitMaskTemplate";
                    case ElementDesiredView.Phone:
                        return "PhoneTemplate";
                    case ElementDesiredView.Hex:
                        return "HexTemplate";
                    default:
                        return Parameter.ParameterType + "Template";
                }
            }
        }

        public Guid Id => Parameter.Id;

        public IWatchableCommunication Communication { get; }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only the source text changes; the parameter and its value are left as they are.
        /// </summary>
        public void RefreshSource(string source)
        {
            _source = source;
            OnPropertyChanged(nameof(Source));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

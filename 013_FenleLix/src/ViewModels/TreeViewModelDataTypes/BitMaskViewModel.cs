/*
 * Wraps an unsigned bit mask for editing in the parameter tree, with a bit width taken from the
 * parameter's MaxValue attribute. The mask is shown to bindings as an int and handed to the model
 * as the raw ulong. Two masks are equal when both their int value and width match. A separate null
 * flag, announced through PropertyChanged, marks the empty value handed out by NullValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Configurer.CommonObjects.ConfigurationClasses;
using FenleLix.Localization.Properties;
using PluginsCommonAccessLibrary;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.ViewModels.TreeViewModelDataTypes
{
    public class BitMaskViewModel : ITypableValue, System.ComponentModel.INotifyPropertyChanged
    {
        #region private properties

        private ulong _bitMask;
        private bool _isNull;

        #endregion


        #region public properties
        public string Name { get; }
        /// <summary>
        /// Reads truncate the ulong to an int, and writes go through a UInt32 cast, so this setter
        /// never sets bits above the low 32.
        /// </summary>
        public int Value
        {
            get
            {
                return (int)_bitMask;
            }
            set
            {
                _bitMask = (UInt32)value;
            }
        }

        public int MaxLength { get; }

        public bool IsNull
        {
            get
            {
                return _isNull;
            }
            private set
            {
                if (_isNull == value)
                {
                    return;
                }
                _isNull = value;
                OnPropertyChanged("IsNull");
            }
        }

        #endregion


        #region ITypableValue implementation

        public object ModelValue { get { return _bitMask; } }

        /// <summary>
        /// The null value keeps this mask's Name and MaxLength with every bit cleared.
        /// </summary>
        public ITypableValue NullValue => new BitMaskViewModel(0, this) { IsNull = true };

        #endregion


        public object Clone()
        {
            // Only Clone copies the null flag; a mask built from an int and a null mask is not null.
            return new BitMaskViewModel(this) { IsNull = IsNull };
        }

        /// <summary>
        /// Masks count as the same type when their widths match; an argument that is not a
        /// BitMaskViewModel makes the nullable comparison false.
        /// </summary>
        public bool CompareType(ITypableValue value)
        {
            return MaxLength == (value as BitMaskViewModel)?.MaxLength;
        }

        public BitMaskViewModel(ulong bitMask, IEnumerable<Attribute> attributes, string name)
        {
            try
            {
                Name = name;
                _bitMask = bitMask;
                // The width comes from the attribute whose Name equals the localized MaxValue
                // text; with no such attribute or a null value it stays 0. For a maximum of 255,
                // NumberOfBits gives Truncate(log2 255 + 1) = 8.
                object max = attributes.FirstOrDefault(atr => atr.Name == Resources.MaxValue)?.Value;
                MaxLength = max != null ? NumberOfBits(Convert.ToUInt64(max)) : 0;
            }
            catch (InvalidCastException)
            {
                // A MaxValue that cannot be converted resets both mask and width to 0 but keeps
                // the name already assigned.
                _bitMask = 0;
                MaxLength = 0;
            }
        }

        protected BitMaskViewModel(BitMaskViewModel bitMaskViewModel)
        {
            _bitMask = bitMaskViewModel._bitMask;
            MaxLength = bitMaskViewModel.MaxLength;
            Name = bitMaskViewModel.Name;
        }

        public BitMaskViewModel(int intVal, BitMaskViewModel bitMaskViewModel)
            : this(bitMaskViewModel)
        {
            Value = intVal;
        }

        private int NumberOfBits(ulong i)
        {
            return (int)Math.Truncate(Math.Log(i, 2) + 1);
        }

        public override bool Equals(object obj)
        {
            var casted = obj as BitMaskViewModel;
            return casted != null && Equals(casted);
        }

        protected bool Equals(BitMaskViewModel other)
        {
            return Value == other.Value && MaxLength == other.MaxLength;
        }

        public override int GetHashCode()
        {
            // Hashing on the width alone keeps equal masks on equal hashes, since Equals also
            // requires equal MaxLength.
            return MaxLength;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}

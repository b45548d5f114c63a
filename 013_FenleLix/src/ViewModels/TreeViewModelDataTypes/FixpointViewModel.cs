/*
 * Wraps a FixPoint model for the parameter tree. Two wrappers are the same type when their point
 * positions match, and equal when their FixPoint models are equal. The null value is zero at the
 * same point position.
 */
using System;
using Configurer.CommonObjects.ValueTypes;
using PluginsCommonAccessLibrary;

namespace FenleLix.ViewModels.TreeViewModelDataTypes
{
    public class FixpointViewModel : ITypableValue
    {
        private readonly FixPoint _fixPoint;

        public FixpointViewModel(FixPoint fixpoint)
        {
            _fixPoint=fixpoint;
        }

        public object Clone()
        {
            // The clone wraps the same _fixPoint object rather than building a new FixPoint.
            return new FixpointViewModel(_fixPoint);
        }

        public object ModelValue { get { return _fixPoint; } }

        public ITypableValue NullValue => new FixpointViewModel(new FixPoint(0, _fixPoint.PointPosition));

        public bool CompareType(ITypableValue value)
        {
            // A null or differently typed argument makes the left side null, so the comparison is
            // false.
            return (value as FixpointViewModel)?._fixPoint.PointPosition == _fixPoint.PointPosition;
        }

        public FixPoint FixPointModel
        {
            get
            {
                return _fixPoint;
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FixpointViewModel))
            {
                return false;
            }

            var o = (FixpointViewModel)obj;
            return _fixPoint.Equals(o._fixPoint);
        }

        public override int GetHashCode()
        {
            return _fixPoint.GetHashCode();
        }

        /// <summary>
        /// The raw scaled value, the text FixPointConverter shows and parses back.
        /// </summary>
        public override string ToString()
        {
            return _fixPoint.Value.ToString();
        }
    }
}

namespace Adjustment.CommonCommunication.Factories
{
    using System;

    using Calibration.Configuration.Communications;

    using Configurer.CommonObjects.CommunicationClasses;
    using Configurer.CommonObjects.ConfigurationClasses;

    internal partial class ParameterFactory
    {
        #region Public Methods and Operators

        /// <summary>
        ///     метод для создания параметра калибровочного сценария для общения с прибором
        /// </summary>
        public Parameter Convert(Calibration.Configuration.TreeNodes.Parameter parameter)
        {
            return CreateParameter(
                new Calibration.Configuration.CalibrationTree.Base.Parameter
                    {
                        ValueType = parameter.ValueType,
                        DefaultValue = parameter.DefaultValue,
                        Value = parameter.DefaultValue,
                        Communication = parameter.Communication
                    });
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Only Modbus devices are served here; the Jalmenex protocol is not implemented, as in
        ///     the device and service factories.
        /// </summary>
        private static IParametersCommunication CreateCommunication(
            Calibration.Configuration.CalibrationTree.Base.Parameter configParameter,
            ElementType type)
        {
            if (configParameter.Communication is JalmenexCommunication)
            {
                throw new NotImplementedException();
            }

            return null;
        }

        #endregion
    }
}

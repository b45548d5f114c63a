/*
 * Carries the error code a device returned for a parameter request and keeps that code through
 * binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace TransportLevel
{
    /// <summary>
    /// Прибор ответил на запрос параметра кодом ошибки.
    /// </summary>
    [Serializable]
    public class ErrorParameterException : Exception
    {
        /// <summary>
        /// The message shows the code as two hex digits; code 40
        /// (ErrorCodes.InaccessiblePasswordPermissions) reads as 0x28.
        /// </summary>
        public ErrorParameterException(int codeError)
            : base(string.Format("The device answered with error code 0x{0:X2}.", codeError))
        {
            CodeError = codeError;
        }

        protected ErrorParameterException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the value that GetObjectData stored under the same key name, so the two
            // methods must keep matching keys.
            CodeError = info.GetInt32(nameof(CodeError));
        }

        public int CodeError { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(CodeError), CodeError);
        }
    }
}

/*
 * Reports the outcome of a read or write on parameters or on attributes. The constructors choose
 * which lists are filled. The one-list constructors mean full success: everything given was
 * updated and the failed list is empty. The other constructors take explicit failed lists and a
 * status. Lists that no constructor fills stay null.
 */
using System.Collections.Generic;
using Configurer.CommonObjects.ConfigurationClasses;

namespace Configurer.CommonObjects.CommunicationClasses
{
    public class ReadWriteResult
    {
        /// <summary>
        /// This is the success shorthand for parameters. FailedOutOfRangeParameters and both
        /// attribute lists stay null.
        /// </summary>
        public ReadWriteResult(IReadOnlyList<Parameter> parameters, string message = "")
        {
            UpdatedParameters = parameters;
            FailedParameters = new List<Parameter>();
            Status = ReadWriteStatus.Success;
            Message = message;
        }

        /// <summary>
        /// FailedOutOfRangeParameters and the attribute lists stay null here, so callers must check
        /// for null before reading them.
        /// </summary>
        public ReadWriteResult(
            IReadOnlyList<Parameter> updatedParameters,
            IReadOnlyList<Parameter> failedParameters,
            ReadWriteStatus status,
            string message = "")
        {
            UpdatedParameters = updatedParameters;
            FailedParameters = failedParameters;
            Status = status;
            Message = message;
        }

        public ReadWriteResult(
            IReadOnlyList<Parameter> updatedParameters,
            IReadOnlyList<Parameter> failedParameters,
            IReadOnlyList<Parameter> failedOutOfRangeParameters,
            ReadWriteStatus status,
            string message = "")
        {
            UpdatedParameters = updatedParameters;
            FailedParameters = failedParameters;
            FailedOutOfRangeParameters = failedOutOfRangeParameters;
            Status = status;
            Message = message;
        }

        /// <summary>
        /// This is the success shorthand for attributes, and all parameter lists stay null.
        /// </summary>
        public ReadWriteResult(IReadOnlyList<Attribute> attributes, string message = "")
        {
            UpdatedAttributes = attributes;
            FailedAttributes = new List<Attribute>();
            Status = ReadWriteStatus.Success;
            Message = message;
        }

        public ReadWriteResult(
            IReadOnlyList<Attribute> updatedAttributes,
            IReadOnlyList<Attribute> failedAttributes,
            ReadWriteStatus status,
            string message = "")
        {
            UpdatedAttributes = updatedAttributes;
            FailedAttributes = failedAttributes;
            Status = status;
            Message = message;
        }

        public string Message { get; private set; }

        public IReadOnlyList<Parameter> UpdatedParameters { get; private set; }

        /// <summary>
        /// The attribute lists and Status have public setters, unlike the parameter lists and
        /// Message, so they can be changed after construction.
        /// </summary>
        public IReadOnlyList<Attribute> UpdatedAttributes { get; set; }

        public IReadOnlyList<Parameter> FailedParameters { get; private set; }

        public IReadOnlyList<Parameter> FailedOutOfRangeParameters { get; private set; }

        public IReadOnlyList<Attribute> FailedAttributes { get; set; }

        public ReadWriteStatus Status { get; set; }
    }
}

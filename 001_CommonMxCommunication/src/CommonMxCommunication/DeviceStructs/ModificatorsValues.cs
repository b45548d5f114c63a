/*
 * Holds the shared string area settings and the numeric header codes of node modificators, and
 * maps each fixed-size header code to its byte length. NodeModificator and the converters compare
 * modificator headers against these codes.
 */
#region

using System;

#endregion

namespace CommonMxCommunication.DeviceStructs
{
    /// <summary>
    /// Process-wide mutable state: any code can set the string area size and list, and every reader
    /// then sees the same values.
    /// </summary>
    public static class ContainerStringCollection
    {
        public static int StringAreaSize { get; set; }

        public static System.Collections.Generic.List<string> Strings { get; set; }
    }

	/// <summary>
	/// Header codes. The node-name codes from 0x80 up have the high bit set, which
	/// NodeModificator.IsDynamicSize treats as a dynamic size. DefaultValue, MinValue and MaxValue
	/// (6, 7, 8) are the headers that IsPropertyBasedSize matches.
	/// </summary>
	public static class ModificatorsValues
	{
		/// <summary>
		/// Most ...Lenght and ...Length constants give the byte length of the header code just
		/// above them. JalmenexHashNameLenght and PasswordLenght share their codes' names but have
		/// their own values.
		/// </summary>
		public const int NodeNameDeafult = 0x80;
		public const int NodeNameEn = 0x81;
		public const int NodeNameRu = 130;
		public const int NodeNameEmbedView = 144;
		public const int DefaultValue = 6;
		public const int MaxValue = 8;
		public const int MinValue = 7;
		public const int AccessRights = 0;
		public const int AccessRightsLenght = 1;
		public const int JalmenexHashName = 1;
		public const int JalmenexHashNameLenght = 4;
		public const int ParameterIndex = 2;
		public const int ParameterIndexLenght = 2;
		public const int ModbusRegister = 3;
		public const int ModbusRegisterLenght = 2;
		public const int Password = 4;
		public const int PasswordLenght = 2;
		public const int FixPointPosition = 5;
		public const int FixPointPositionLenght = 1;
		public const int DesiredView = 9;
		public const int DesiredViewLenght = 1;
		public const int StringValueNumber = 10;
		public const int StringValueNumberLenght = 2;
		public const int CodesysChannel = 11;
		public const int CodesysChannelLenght = 1;
		public const int ConfigAccessRights = 12;
		public const int ConfigAccessRightsLength = 2;
		public const int UniqueId = 13;
		public const int UniqueIdLength = 4;

        /// <summary>
        /// Returns the fixed byte length for a header code. For example, StringValueNumber (10)
        /// gives 2, and ModbusRegister (3) gives 2.
        /// </summary>
        public static int GetModificatorLenght(int header)
        {
            switch (header)
            {
                case AccessRights:
                    return AccessRightsLenght;
                case JalmenexHashName:
                    return JalmenexHashNameLenght;
                case ParameterIndex:
                    return ParameterIndexLenght;
                case ModbusRegister:
                    return ModbusRegisterLenght;
                case Password:
                    return PasswordLenght;
                case FixPointPosition:
                    return FixPointPositionLenght;
                case DesiredView:
                    return DesiredViewLenght;
                case StringValueNumber:
                    return StringValueNumberLenght;
                case CodesysChannel:
                    return CodesysChannelLenght;
                case ConfigAccessRights:
                    return ConfigAccessRightsLength;
                case UniqueId:
                    return UniqueIdLength;
                // The name codes and DefaultValue, MinValue and MaxValue have no fixed length, so
                // asking for them throws, as does any unknown code.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
	}
}

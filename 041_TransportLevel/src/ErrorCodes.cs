namespace TransportLevel
{
    /// <summary>
    /// Коды ошибок в ответе прибора.
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>The parameter needs a password level the device is not unlocked for.</summary>
        public const int InaccessiblePasswordPermissions = 0x28;

        public const int UnknownParameter = 0xFD;

        public const int WrongValue = 0xFE;
    }
}

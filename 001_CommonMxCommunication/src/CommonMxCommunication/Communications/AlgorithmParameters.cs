namespace CommonMxCommunication.Communications
{
    /// <summary>
    /// Name, group and number of the user algorithm a device runs; an empty group means the
    /// built-in firmware.
    /// </summary>
    public class AlgorithmParameters
    {
        public AlgorithmParameters(string name, string group, string number)
        {
            Name = name;
            Group = group;
            Number = number;
        }

        public string Name { get; }

        public string Group { get; }

        public string Number { get; }
    }
}

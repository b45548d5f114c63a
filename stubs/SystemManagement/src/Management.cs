// Stand-in for WMI (System.Management) at test run time under Mono, whose System.Management throws
// NotImplementedException. The programs are compiled against the real assembly; the tests place
// this one beside them, where Mono loads it first. Only the members the programs call, answering
// "SELECT * FROM <class>" from this machine: Win32_SerialPort lists the serial ports the system
// reports (Name and DeviceID are the port's path), Win32_Processor the processor names in
// /proc/cpuinfo. Any other query throws ManagementException, as WMI does for an unknown class.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) {}
    }

    public class ManagementOptions
    {
        public TimeSpan Timeout { get; set; } = TimeSpan.MaxValue;
    }

    public class EnumerationOptions : ManagementOptions {}

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        /// <summary>
        /// The scope argument is ignored, so every query answers from this machine, whereas real
        /// WMI runs it against the namespace that scope names.
        /// </summary>
        public ManagementObjectSearcher(string scope, string queryString)
        {
            _query = queryString;
        }

        /// <summary>
        /// Get never reads these options, so a Timeout set here has no effect, unlike real WMI.
        /// </summary>
        public EnumerationOptions Options { get; set; } = new EnumerationOptions();

        public ManagementObjectCollection Get()
        {
            var words = _query.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Only the bare four-word form "SELECT * FROM class" passes; a WHERE clause or a list
            // of properties throws here, though real WMI accepts both.
            if (words.Length != 4 || !words[0].Equals("SELECT", StringComparison.OrdinalIgnoreCase)
                || words[1] != "*" || !words[2].Equals("FROM", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid query");

            switch (words[3].ToLowerInvariant())
            {
                case "win32_serialport":
                    return new ManagementObjectCollection(System.IO.Ports.SerialPort.GetPortNames()
                        .Select(port => new ManagementObject(("Name", port), ("DeviceID", port))));
                case "win32_processor":
                    return new ManagementObjectCollection(File.ReadAllLines("/proc/cpuinfo")
                        .Where(line => line.StartsWith("model name"))
                        .Select(line => line.Substring(line.IndexOf(':') + 1).Trim())
                        .Distinct()
                        .Select(name => new ManagementObject(("Name", name))));
                default:
                    throw new ManagementException("Invalid class");
            }
        }

        public void Dispose() {}
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> _objects;

        internal ManagementObjectCollection(IEnumerable<ManagementBaseObject> objects)
        {
            _objects = objects.ToList();
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(_objects.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose() {}

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementBaseObject>.Enumerator _inner;

            internal ManagementObjectEnumerator(List<ManagementBaseObject>.Enumerator inner)
            {
                _inner = inner;
            }

            public ManagementBaseObject Current => _inner.Current;

            object IEnumerator.Current => Current;

            public bool MoveNext()
            {
                return _inner.MoveNext();
            }

            public void Reset()
            {
                throw new ManagementException("Not supported");
            }

            public void Dispose() {}
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(params (string name, object value)[] properties)
        {
            foreach (var property in properties)
                _properties[property.name] = property.value;
        }

        public object this[string propertyName]
        {
            get
            {
                if (!_properties.TryGetValue(propertyName, out var value))
                    throw new ManagementException("Not found");
                return value;
            }
        }

        public void Dispose() {}
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(params (string name, object value)[] properties) : base(properties) {}
    }
}

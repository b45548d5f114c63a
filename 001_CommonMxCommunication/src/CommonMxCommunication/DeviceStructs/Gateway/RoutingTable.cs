/*
 * Holds a gateway's routes. RoutingTableLongRecord flattens one route into the gateway's
 * ';'-joined text. RoutingTable keeps the records with a list of selected positions and a list of
 * free slot indexes. Free slots are seeded by InitEmptyIndexes, looked up by rank through
 * GetEmptyIndexByPosition and taken by DeleteEmptyIndex from the last selection, so a slot must be
 * selected before it is taken. UARTMasterRoute holds one RS-485 master route and subscribes to
 * each field it holds, so an edit inside a field re-raises its IsError.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.GatewayClasses;
using Configurer.CommonObjects.Interfaces;

namespace CommonMxCommunication.DeviceStructs.Gateway
{
    /// <summary>
    /// Route record as the gateway stores it: fields joined by ';' in the order
    /// interface in, port in, slave in, interface out, port out, slave out, protocol, comment.
    /// </summary>
    [DataContract]
    public class RoutingTableLongRecord : IRoutingTableRecord
    {
        public const char Separator = ';';

        [DataMember] public IRouteInterface InterfaceIn { get; set; }
        [DataMember] public RoutePort PortIn { get; set; }
        [DataMember] public IRouteItem SlaveIdIn { get; set; }
        [DataMember] public IRouteInterface InterfaceOut { get; set; }
        [DataMember] public IRouteItem PortOut { get; set; }
        [DataMember] public IRouteItem SlaveIdOut { get; set; }
        [DataMember] public RouteProtocolConversion Protocol { get; set; }
        [DataMember] public RouteComment Comment { get; set; }
        [DataMember] public int Position { get; set; }
        [DataMember] public bool IsDuplicateError { get; set; }

        public override string ToString()
        {
            // A null field leaves an empty slot between separators, so the field count stays
            // eight. The protocol is written as its number, for example 2 for MODBUS_RTU_RTU_TCP.
            // A ';' in the comment becomes ',' so the comment cannot split into extra fields.
            return string.Join(Separator.ToString(), InterfaceIn?.Value, PortIn?.Value, SlaveIdIn?.Value, InterfaceOut?.Value,
                PortOut?.Value, SlaveIdOut?.Value, ((int)Protocol).ToString(), Comment?.Value?.Replace(Separator, ','));
        }
    }

    /// <summary>
    /// Routing table of a gateway: its records, the selected positions and the free slots.
    /// </summary>
    [DataContract]
    public class RoutingTable : IRoutingTable, IDeviceAdvancedInfoItem
    {
        [DataMember] private List<IRoutingTableRecord> _records = new List<IRoutingTableRecord>();
        [DataMember] private List<int> _selection = new List<int>();
        [DataMember] private List<int> _emptyIndexes = new List<int>();

        public int EmptyItemsCount => _emptyIndexes.Count;

        public IReadOnlyList<IRoutingTableRecord> Records => _records;

        public IReadOnlyList<int> Selection => _selection;

        public void ClearRecords() => _records.Clear();

        public void AddRecord(IRoutingTableRecord record) => _records.Add(record);

        public void AddSelection(int index)
        {
            // Selection keeps no duplicates. Adding an index already present leaves the order
            // unchanged, so that index does not become the last one DeleteEmptyIndex uses.
            if (!_selection.Contains(index))
                _selection.Add(index);
        }

        public void ClearSelection() => _selection.Clear();

        public void AddEmptyIndex(int index)
        {
            if (!_emptyIndexes.Contains(index))
                _emptyIndexes.Add(index);
        }

        /// <summary>
        /// Free indexes are sorted ascending and position is the rank among them: with free {5, 2,
        /// 7}, position 1 gives 5. A position past the last free index makes ElementAt throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetEmptyIndexByPosition(int position) => _emptyIndexes.OrderBy(i => i).ElementAt(position);

        /// <summary>The index selected last is no longer free.</summary>
        public void DeleteEmptyIndex()
        {
            // With nothing selected, no slot is removed; an index that is not free is simply not
            // found.
            if (_selection.Count > 0)
                _emptyIndexes.Remove(_selection[_selection.Count - 1]);
        }

        /// <summary>Records 0 to the routes count are free.</summary>
        public void InitEmptyIndexes(int count) => _emptyIndexes = Enumerable.Range(0, count + 1).ToList();
    }

    /// <summary>
    /// Route of the RS-485 master mode: requests from a slave id go to an Ethernet slave.
    /// </summary>
    public class UARTMasterRoute : INotifyPropertyChanged
    {
        private IRouteItem _slaveAddressIn;
        private IRouteInterface _ipAddress;
        private IRouteItem _port;
        private IRouteItem _slaveAddressOut;
        private bool _isDuplicateError;

        public int Index { get; set; }

        public IRouteItem SlaveAddressIn { get => _slaveAddressIn; set => Set(ref _slaveAddressIn, value, nameof(SlaveAddressIn)); }
        public IRouteInterface IpAddress { get => _ipAddress; set => Set(ref _ipAddress, value, nameof(IpAddress)); }
        public IRouteItem Port { get => _port; set => Set(ref _port, value, nameof(Port)); }
        public IRouteItem SlaveAddressOut { get => _slaveAddressOut; set => Set(ref _slaveAddressOut, value, nameof(SlaveAddressOut)); }
        public RouteComment Comment { get; set; }

        public bool IsDuplicateError
        {
            get => _isDuplicateError;
            set { _isDuplicateError = value; OnPropertyChanged(nameof(IsDuplicateError)); OnPropertyChanged(nameof(IsError)); }
        }

        /// <summary>
        /// A null field counts as having no error. Comment is not checked, since it accepts any
        /// text.
        /// </summary>
        public bool IsError => IsDuplicateError || new[] { SlaveAddressIn, IpAddress, Port, SlaveAddressOut }.Any(item => !string.IsNullOrEmpty(item?.Error));

        /// <summary>
        /// The handler is taken off the old item before the swap, so a replaced field no longer
        /// raises IsError on this route; null fields are neither subscribed nor unsubscribed.
        /// </summary>
        private void Set<T>(ref T field, T value, string name) where T : class, IRouteItem
        {
            if (field != null)
                field.PropertyChanged -= OnItemChanged;
            field = value;
            if (field != null)
                field.PropertyChanged += OnItemChanged;
            OnPropertyChanged(name);
            OnPropertyChanged(nameof(IsError));
        }

        /// <summary>
        /// Any property change of a field, Value or Error alike, is passed on as a possible change
        /// of IsError.
        /// </summary>
        private void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsError));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Route of the Ethernet master mode (one route, all requests to the RS-485 slaves).
    /// </summary>
    public class EthernetMasterRoute
    {
    }
}

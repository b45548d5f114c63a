using System.Collections.Generic;
using CommonMxCommunication.DeviceStructs;

namespace Adjustment.CommonMxCommunication.DeviceStructs
{
    /// <summary>
    /// Описывает устройство в терминах коммуникации
    /// Представляет обертку для дерева конфигурации, сложных типов и версии,
    /// т.е. содержит перечень настраиваемых параметров
    /// </summary>
    public class MxProtocolDevice
    {
        #region Поля

        /// <summary>
        ///     Сырое описание устройства
        /// </summary>
        private readonly MxRawDevice _rawDevice;
        /// <summary>
        /// Lazily built on first access and then reused, so later changes to ConfigurationTree are
        /// not reflected.
        /// </summary>
        private IReadOnlyList<Node> _allNodesFlatten;

        #endregion

        #region свойства

        /// <summary>
        ///     The complex types.
        /// </summary>
        public List<Node> ComplexTypes { get; private set; }

        /// <summary>
        ///     Дерево конфигурации
        /// </summary>
        public Node ConfigurationTree { get; private set; }

        /// <summary>
        ///     The containers.
        /// </summary>
        public IEnumerable<int> DeviceContainers
        {
            get { return _rawDevice.ContainersIds; }
        }

        /// <summary>
        /// All nodes of the configuration tree in pre-order: each node comes before its children,
        /// starting with the root.
        /// </summary>
        public IReadOnlyList<Node> AllNodesFlatten
        {
            get
            {
                // A null ConfigurationTree makes FlatTree throw here, because it reads Children on
                // the node.
                if (_allNodesFlatten == null)
                {
                    var l = new List<Node>();
                    l.AddRange(FlatTree(ConfigurationTree));
                    _allNodesFlatten = l;
                }
                return _allNodesFlatten;
            }
        }

        /// <summary>
        ///     Версия программы в формате MxProtocol
        /// </summary>
        public string Version { get; set; }

        public string Name { get; set; }

        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="MxProtocolDevice"/> class.
        /// </summary>
        /// <param name="configurationTree">
        ///     The configuration tree.
        /// </param>
        /// <param name="complexTypes">
        ///     The complex types.
        /// </param>
        /// <param name="rawDevice">
        ///     The raw device.
        /// </param>
        /// <param name="version">
        ///     The version.
        /// </param>
        public MxProtocolDevice(Node configurationTree, List<Node> complexTypes, MxRawDevice rawDevice, string version)
        {
            _rawDevice = rawDevice;
            ConfigurationTree = configurationTree;
            ComplexTypes = complexTypes;
            Version = version;
        }

        /// <summary>
        /// Recursive depth-first walk; every level builds a new list, so very deep trees use stack
        /// and copy lists repeatedly.
        /// </summary>
        private IEnumerable<Node> FlatTree(Node node)
        {
            var l = new List<Node> { node };
            foreach (var child in node.Children) l.AddRange(FlatTree(child));
            return l;
        }
    }
}

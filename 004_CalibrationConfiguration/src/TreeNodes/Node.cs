/*
 * Abstract base of the nodes of a calibration case. The nodes form a tree only through ids: each
 * points by TreeParentId to its holder's TreeId. Lookups such as GetParentNodeByType search the
 * case's flat Nodes list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calibration.Configuration.NodeOptions;

namespace Calibration.Configuration.TreeNodes
{
    /// <summary>
    /// A node of a calibration case; TreeParentId names the TreeId of the node that holds it.
    /// </summary>
    [DataContract]
    public abstract class Node
    {
        protected Node(int id, int parentId)
        {
            TreeId = id;
            TreeParentId = parentId;
        }

        [DataMember(Name = "id")]
        public int TreeId { get; set; }

        [DataMember(Name = "pid")]
        public int TreeParentId { get; set; }

        [DataMember(Name = "n", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "opt", EmitDefaultValue = false)]
        public List<NodeOption> Options { get; set; } = new List<NodeOption>();

        /// <summary>
        /// Data contract deserialization can skip constructors and initializers, so the list is
        /// created here, before members are read. A file without "opt" still yields an empty list,
        /// not null.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Options = new List<NodeOption>();
        }
    }
}

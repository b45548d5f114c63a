using System.Collections.Generic;
using System.Linq;
using Calibration.Configuration.TreeNodes;

namespace Calibration.Configuration.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Walks up the TreeParentId chain from the node and returns the first ancestor of type T,
        /// or null when there is none.
        /// </summary>
        public static T GetParentNodeByType<T>(this Node node, IList<Node> nodes) where T : Node
        {
            var parent = nodes.FirstOrDefault(n => n.TreeId == node.TreeParentId);
            while (parent != null)
            {
                if (parent is T found)
                {
                    return found;
                }

                parent = nodes.FirstOrDefault(n => n.TreeId == parent.TreeParentId);
            }

            return null;
        }
    }
}

/*
 * Gives the next tree id for a node list: one past the largest TreeId, or 1 when empty.
 */
using System.Collections.Generic;
using System.Linq;
using Calibration.Configuration.TreeNodes;

namespace CalibrationCaseToolMx210.ViewModels
{
    public static class NodeListExt
    {
        public static int GetNextId(this IList<Node> lst)
        {
            return lst.Any() ? lst.Max(node => node.TreeId) + 1 : 1;
        }
    }
}

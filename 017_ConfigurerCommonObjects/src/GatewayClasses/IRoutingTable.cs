/*
 * Defines a routing table: a read-only list of records, cleared and refilled through AddRecord. It
 * also tracks selected indexes separately, along with empty slot indexes, whose number
 * EmptyItemsCount reports.
 */
using System.Collections.Generic;

namespace Configurer.CommonObjects.GatewayClasses
{
    public interface IRoutingTable
    {
        int EmptyItemsCount { get; }

        IReadOnlyList<IRoutingTableRecord> Records { get; }

        void ClearRecords();
        void AddRecord(IRoutingTableRecord record);
        void AddSelection(int index);
        void ClearSelection();
        void AddEmptyIndex(int index);
        int GetEmptyIndexByPosition(int position);
        void DeleteEmptyIndex();
        void InitEmptyIndexes(int count);
    }
}

/*
 * Declares a three-way column alignment enum and a table contract that exposes column names, data
 * attributes and records, and lets callers add records or clear them.
 */
using System.Collections.Generic;
using RENDANOR.Common;
using System.Collections;

namespace RENDANOR.Common
{
    public enum DynTableColumnAlignment
    {
        LEFT,
        CENTER,
        RIGHT
    }

    public interface IDynTable
    {
        IList<string> ColumnNames { get; }
        DynTableDataAttributes DataAttributes { get; }
        DynRecord Records { get; }
        void AddRecord(object[] record);
        void Clear();
    }
}

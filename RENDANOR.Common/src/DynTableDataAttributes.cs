/*
 * Groups per-column arrays that describe a table; DynTable reads ColumNames to name each record's
 * fields.
 */
using System;

namespace RENDANOR.Common
{
    public class DynTableDataAttributes
    {
        public string[] ColumNames { get; set; }

        public Type[] DataTypes { get; set; }
        
        public string[] Formats { get; set; }

        public DynTableColumnAlignment[] Alignments { get; set; }
    }
}

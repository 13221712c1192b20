/*
 * Describes one database index as a row: its name, its column list as a single string with a
 * separate count, and the HasVarCharMaxIndex, is_primary_key and is_unique flags.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class TableIndex : EntityObject
    {
        public int ColumnCount { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Columns { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool HasVarCharMaxIndex { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string IndexName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool is_primary_key { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool is_unique { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}

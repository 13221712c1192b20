/*
 * Holds a history group's name, and in ColumnNames the column names of its key and inactive flag,
 * for code that refers to them by string.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class HistoryGroup : EntityObject
    {
        public static class ColumnNames { public const string HistoryGroupUid = "HistoryGroupUid"; public const string Inactive = "Inactive"; }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}

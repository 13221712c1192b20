/*
 * Holds one row of a table-list editor search: folder, ID, name, foreign-key details and the
 * primary-key Uid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindTableListEditor : EntityObject
    {
        public string Folder { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ForeignKeyIndex and ForeignKeyName describe the same foreign key. Keep them consistent
        /// when either is set.
        /// </summary>
        public int ForeignKeyIndex { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ForeignKeyName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Id { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// PKUid is a Guid, unlike the string Id above. Use PKUid when the row must be matched by
        /// its key.
        /// </summary>
        public Guid PKUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}

/*
 * Holds one row of a user search. It carries the name parts, login, notes, type, the inactive flag
 * and the person Uid, each read and written through the EntityObject store.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindUser : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// FormattedInternalName is a ready-made display string, kept separate from FirstName and
        /// LastName. Changing the name parts does not update it.
        /// </summary>
        public string FormattedInternalName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Inactive is a plain bool, so a row cannot be both unset and inactive. Filters on it see
        /// only true or false.
        /// </summary>
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Login { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Type { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}

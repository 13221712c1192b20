/*
 * Holds one drug name row, and every property reads or writes a stored value through the entity
 * base class.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FDB_DrugName : EntityObject
    {
        public string descdisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DrugNameUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string hicl_unique { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Inactive is a bool but UserDefined is a short, so callers compare UserDefined as a
        /// number rather than as a flag.
        /// </summary>
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int mnid { get { return GetValue<int>(); } set { SetValue(value); } }
        public string nametypecode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string statuscode { get { return GetValue<string>(); } set { SetValue(value); } }
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }
}

/*
 * Maps a list row of reasons for denying an eRx message: a Guid key, a Name and a VendorID string,
 * with a factory built on an ObjectContext. All three properties read and write through GetValue
 * and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListeRxMessageDenyReason : EntityObject
    {
        public Guid eRxMessageDenyReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string VendorID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListeRxMessageDenyReasonFactory : ObjectFactory<ListeRxMessageDenyReason>
    {
        public ListeRxMessageDenyReasonFactory(ObjectContext context) : base(context) { }
    }
}

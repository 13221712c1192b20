/*
 * Keeps a timespan as a Guid key and a DataXml string that this class stores as text without
 * parsing, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListTimespan : EntityObject
    {
        public string DataXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid TimespanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListTimespanFactory : ObjectFactory<ListTimespan>
    {
        public ListTimespanFactory(ObjectContext context) : base(context) { }
    }
}

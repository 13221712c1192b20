/*
 * Maps an industry row to typed properties through the EntityObject base and supplies a factory
 * bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListIndustry : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string IndustryCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid IndustryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as a short rather than a bool, so values other than 0 and 1 fit; this class gives
        /// no meaning to any particular number.
        /// </summary>
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }

    public class ListIndustryFactory : ObjectFactory<ListIndustry>
    {
        public ListIndustryFactory(ObjectContext context) : base(context) { }
    }
}

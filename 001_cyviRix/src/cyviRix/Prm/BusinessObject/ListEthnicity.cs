/*
 * Ethnicity list entry with a Guid key, a Name, an ExternalID and an ANSICode. Properties read and
 * write through the inherited GetValue and SetValue, and the factory binds instances to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEthnicity : EntityObject
    {
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid EthnicityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListEthnicityFactory : ObjectFactory<ListEthnicity>
    {
        public ListEthnicityFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Maps a message routing row whose user and user-group lists are stored as text, with a factory
 * bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMessageRouting : EntityObject
    {
        public Guid ListMessageRoutingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Each read builds a UidList from the stored string with UidList.Of, and assigning a list
        /// stores UidList.XmlOf of it; RoutingUserXML below works the same way.
        /// </summary>
        public UidList RoutingUserGroupXML { get { return UidList.Of(this, GetValue<string>()); } set { SetValue(UidList.XmlOf(value)); } }
        public UidList RoutingUserXML { get { return UidList.Of(this, GetValue<string>()); } set { SetValue(UidList.XmlOf(value)); } }
    }

    public class ListMessageRoutingFactory : ObjectFactory<ListMessageRouting>
    {
        public ListMessageRoutingFactory(ObjectContext context) : base(context) { }
    }
}

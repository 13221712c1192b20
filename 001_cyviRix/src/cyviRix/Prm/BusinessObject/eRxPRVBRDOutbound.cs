/*
 * Declares an outbound message entity with a few of the outbound columns, and a factory bound to
 * an ObjectContext. The entity derives from EntityObject directly, not from eRxOutboundBase, so
 * none of that base class's other columns exist on it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class eRxPRVBRDOutbound : EntityObject
    {
        public Guid eRxMessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MessageXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PharmacyClearinghouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SendResponse { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Successful { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Holds the same text as the name of the Successful property.
        /// </summary>
        public const string SuccessfulColumn = "Successful";
        public string RelatesToMessageID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class eRxPRVBRDOutboundFactory : ObjectFactory<eRxPRVBRDOutbound>
    {
        public eRxPRVBRDOutboundFactory(ObjectContext context) : base(context) { }
    }
}

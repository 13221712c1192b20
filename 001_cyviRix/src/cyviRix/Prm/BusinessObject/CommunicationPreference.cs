/*
 * Records how a person can be reached: an email address and SMS and voice numbers. Each record is
 * tied to the person by PersonUid and to an integration partner, which IntegrationPartner resolves
 * through IntegrationPartnerUid. A factory creates and loads preferences in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CommunicationPreference : EntityObject
    {
        public Guid CommunicationPreferenceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string EmailAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Assigning a ListIntegrationPartner here writes IntegrationPartnerUid.
        /// </summary>
        public ListIntegrationPartner IntegrationPartner { get { return GetRelatedObject<ListIntegrationPartner>("IntegrationPartnerUid"); } set { SetRelatedObject("IntegrationPartnerUid", value); } }
        public Guid IntegrationPartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SmsNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string VoiceNumber { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class CommunicationPreferenceFactory : ObjectFactory<CommunicationPreference>
    {
        public CommunicationPreferenceFactory(ObjectContext context) : base(context) { }
    }
}

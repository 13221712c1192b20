using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelHL7PartnerPatientConsent : EntityObject
    {
    }

    public class RelHL7PartnerPatientConsentFactory : ObjectFactory<RelHL7PartnerPatientConsent>
    {
        public RelHL7PartnerPatientConsentFactory(ObjectContext context) : base(context) { }
    }
}

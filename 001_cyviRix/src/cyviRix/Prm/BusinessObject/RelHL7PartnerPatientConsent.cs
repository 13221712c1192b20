/*
 * Records a patient's consent for an HL7 partner, with the partner, integration partner and
 * patient keys and a protection indicator text. A factory bound to an ObjectContext builds these
 * rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelHL7PartnerPatientConsent : EntityObject
    {
        public bool ConsentAgreed { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes the same ConsentAgreed value as the bool property above, but typed as a
        /// nullable int, so callers can pass or get null where the bool view cannot.
        /// </summary>
        public int? ConsentAgreedNull { get { return GetValue<int?>("ConsentAgreed"); } set { SetValue(value, "ConsentAgreed"); } }
        public Guid HL7PartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid IntegrationPartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProtectionIndicator { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class RelHL7PartnerPatientConsentFactory : ObjectFactory<RelHL7PartnerPatientConsent>
    {
        public RelHL7PartnerPatientConsentFactory(ObjectContext context) : base(context) { }
    }
}

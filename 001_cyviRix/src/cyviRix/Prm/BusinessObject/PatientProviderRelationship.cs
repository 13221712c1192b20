/*
 * Models a link between a patient and a provider, with a care type, a service site and an active
 * date range, as an entity whose properties each map to one stored value. Each related object
 * (provider, medical services provider, care type, site) is reached through a Guid field of the
 * same name plus Uid, and PatientReferral rows point back here through
 * PatientProviderRelationshipUid. The factory beside it is bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientProviderRelationship : EntityObject
    {
        public Guid PatientProviderRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public NeoDate CareTypeActiveFrom { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public NeoDate CareTypeActiveUntil { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public MedicalServicesProvider MedicalServicesProvider { get { return GetRelatedObject<MedicalServicesProvider>("MedicalServicesProviderUid"); } set { SetRelatedObject("MedicalServicesProviderUid", value); } }
        public Guid MedicalServicesProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Read-only list of PatientReferral rows related through the
        /// PatientProviderRelationshipUid field, the same field
        /// PatientReferral.PatientProviderRelationship uses from the other side.
        /// </summary>
        public IEntityObjectList<PatientReferral> PatientReferralPatientProviderRelationship { get { return GetRelatedObjects<PatientReferral>("PatientProviderRelationshipUid"); } }
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public ListMisc ProviderCareType { get { return GetRelatedObject<ListMisc>("ProviderCareTypeUid"); } set { SetRelatedObject("ProviderCareTypeUid", value); } }
        public Guid ProviderCareTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListServiceSite ServiceSite { get { return GetRelatedObject<ListServiceSite>("ServiceSiteUid"); } set { SetRelatedObject("ServiceSiteUid", value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientProviderRelationshipFactory : ObjectFactory<PatientProviderRelationship>
    {
        /// <summary>
        /// Only forwards the context to ObjectFactory&lt;PatientProviderRelationship&gt;; it adds
        /// no creation logic of its own.
        /// </summary>
        public PatientProviderRelationshipFactory(ObjectContext context) : base(context) { }
    }
}

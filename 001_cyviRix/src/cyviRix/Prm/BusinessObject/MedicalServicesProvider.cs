/*
 * Maps a medical services provider row with an ExternalID, Notes and an Inactive flag, plus links
 * to a Corporation and to a ListMedicalServicesType. Each link appears twice, as a related-object
 * property and as its raw Guid key, and both use the same key name. The factory is built on an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MedicalServicesProvider : EntityObject
    {
        public Guid MedicalServicesProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Assigning Corporation goes through the CorporationUid key, the same key the next
        /// property reads as a Guid.
        /// </summary>
        public Corporation Corporation { get { return GetRelatedObject<Corporation>("CorporationUid"); } set { SetRelatedObject("CorporationUid", value); } }
        public Guid CorporationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public ListMedicalServicesType MedicalServicesType { get { return GetRelatedObject<ListMedicalServicesType>("MedicalServicesTypeUid"); } set { SetRelatedObject("MedicalServicesTypeUid", value); } }
        public Guid MedicalServicesTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MedicalServicesProviderFactory : ObjectFactory<MedicalServicesProvider>
    {
        public MedicalServicesProviderFactory(ObjectContext context) : base(context) { }
    }
}

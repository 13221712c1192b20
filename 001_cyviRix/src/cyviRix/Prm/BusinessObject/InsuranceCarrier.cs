using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class InsuranceCarrier : EntityObject
    {
        public Corporation Corporation { get { return GetRelatedObject<Corporation>("CorporationUid"); } set { SetRelatedObject("CorporationUid", value); } }
        public Guid CorporationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListElectronicPayer ElectronicPayer { get { return GetRelatedObject<ListElectronicPayer>("ElectronicPayerUid"); } set { SetRelatedObject("ElectronicPayerUid", value); } }
        public DateTime? ICD10Date { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string OrderDefaults { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class InsuranceCarrierFactory : ObjectFactory<InsuranceCarrier>
    {
        public InsuranceCarrierFactory(ObjectContext context) : base(context) { }
    }
}

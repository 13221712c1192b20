using System;

namespace AppService.Core.Models.FindControl
{
    public class FcRelEmployerInsurancePlanDto
    {
        public Guid CorporationUid { get; set; }
        public DateType EffectiveDate { get; set; }
        public DateType ExpirationDate { get; set; }
        public FcInsuranceContactForEmployerDto InsuranceContact { get; set; }
        public Guid InsuranceContactUid { get; set; }
        public FcInsurancePlanForEmployerDto InsurancePlan { get; set; }
        public Guid InsurancePlanUid { get; set; }
        public Guid RelEmployerInsurancePlanUid { get; set; }
    }
}

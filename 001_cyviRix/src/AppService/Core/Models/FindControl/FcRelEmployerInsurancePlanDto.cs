/*
 * Links an employer's corporation to an insurance plan and a contact, each as a Guid key and a
 * nested object, over optional effective and expiration dates.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcRelEmployerInsurancePlanDto
    {
        public Guid CorporationUid { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public FcInsuranceContactForEmployerDto InsuranceContact { get; set; }
        public Guid InsuranceContactUid { get; set; }
        public FcInsurancePlanForEmployerDto InsurancePlan { get; set; }
        public Guid InsurancePlanUid { get; set; }
        public Guid RelEmployerInsurancePlanUid { get; set; }
    }
}

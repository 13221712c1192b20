/*
 * A lab bill code entry with a name, ids and notes, tied by Guid to one HL7 partner and one
 * insurance plan.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcLabBillCodeDto
    {
        public string ExternalID { get; set; }
        public Guid HL7PartnerUid { get; set; }
        public string Id { get; set; }
        public bool Inactive { get; set; }
        public Guid InsurancePlanUid { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
    }
}

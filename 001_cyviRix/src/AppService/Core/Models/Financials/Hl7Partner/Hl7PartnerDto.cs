/*
 * Holds only whether an HL7 partner is inactive.
 */
namespace AppService.Core.Models.Financials.Hl7Partner
{
    public class Hl7PartnerDto
    {
        public bool Inactive { get; set; }
    }
}

/*
 * Medication-history coding: a code and its description, tied to a coding system.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    public class Coding
    {
        public CodingSystem CodingSystem { get; set; }

        public string Code { get; set; }
        
        public string Description { get; set; }
    }
}

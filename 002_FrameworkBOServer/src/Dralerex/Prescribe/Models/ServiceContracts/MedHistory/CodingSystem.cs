/*
 * Medication-history coding system, identified by enumerated name, OID and description,
 * implementing ICodingSystem over CodingSystemName.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    public class CodingSystem : ICodingSystem<CodingSystemName>
    {
        public CodingSystemName Name { get; set; }
        
        public string Oid { get; set; }
        
        public string Description { get; set; }
    }
}

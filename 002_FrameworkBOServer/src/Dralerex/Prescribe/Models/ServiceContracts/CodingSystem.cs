/*
 * Identifies a coding system by its enumerated name, an OID string and a description.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class CodingSystem : ICodingSystem<CodingSystemName>
    {
        public CodingSystemName Name { get; set; }
        
        public string Oid { get; set; }
        
        public string Description { get; set; }
    }
}

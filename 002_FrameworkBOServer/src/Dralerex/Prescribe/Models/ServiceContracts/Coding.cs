/*
 * One code with its description, tagged with the coding system it belongs to.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class Coding
    {
        public CodingSystem CodingSystem { get; set; }

        public string Code { get; set; }
        
        public string Description { get; set; }
    }
}

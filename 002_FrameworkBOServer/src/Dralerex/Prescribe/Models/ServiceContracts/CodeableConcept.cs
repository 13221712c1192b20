/*
 * Holds one concept as a list of codings plus a free-text description.
 */
using System.Collections.Generic;

namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class CodeableConcept
    {
        public List<Coding> Codings { get; set; }
        
        public string Text { get; set; }
    }
}

using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    /// <summary>A concept the user chose in a terminology session, with its codes in each coding system.</summary>
    public class CodeableConcept
    {
        public string ExternalConceptID { get; set; }
        public string Text { get; set; }
        public List<Coding> Codings { get; set; }
    }
}

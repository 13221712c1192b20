using System.Collections.Generic;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    /// <summary>The prior-authorization processes the portal lists for a patient and prescriber.</summary>
    public class PAProcessesMessage
    {
        public List<XElement> Processes { get; set; }

        public string ErrorMessage { get; set; }
    }
}

using System.Collections.Generic;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    /// <summary>The prior-authorization work-list summary the portal fills in.</summary>
    public class MMPASummaryMessage
    {
        public List<XElement> Items { get; set; }

        public string ErrorMessage { get; set; }
    }
}

using System.Xml.Linq;

namespace cyviRix.FrameworkBO.Util.PatientPortal
{
    /// <summary>The practice's portal message routing map and whether its routes name what they route by.</summary>
    internal class MessageRoutingConfig
    {
        public XDocument XDoc { get; set; }

        public bool IncludesRouteByAttribute { get; set; }
    }
}

using System.Collections.Generic;
using System.Xml.Serialization;

namespace AppService.Core.Models.FND.FndVisitProcedure
{
    /// <summary>A group of user-defined controls (a Controls element of the UserDefinedControls XML).</summary>
    public class ControlGroup
    {
        [XmlElement("Control")]
        public List<Control> ControlList { get; set; } = new List<Control>();
    }
}

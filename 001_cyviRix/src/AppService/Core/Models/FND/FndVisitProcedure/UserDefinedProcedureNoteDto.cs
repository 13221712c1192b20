using System.Collections.Generic;
using System.Xml.Serialization;

namespace AppService.Core.Models.FND.FndVisitProcedure
{
    /// <summary>The UserDefinedControls XML stored with a user-defined control: its controls, flat or in groups.</summary>
    [XmlRoot("UserDefinedControls")]
    public class UserDefinedProcedureNoteDto
    {
        [XmlElement("Control")]
        public List<Control> Control { get; set; } = new List<Control>();
        [XmlElement("Controls")]
        public List<ControlGroup> Controls { get; set; } = new List<ControlGroup>();
    }
}

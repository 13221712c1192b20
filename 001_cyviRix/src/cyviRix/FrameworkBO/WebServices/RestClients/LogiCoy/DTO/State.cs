using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO
{
    /// <summary>
    /// The state of one credentials config, written as abbreviation and name attributes.
    /// </summary>
    public class State
    {
        public State()
        {
        }

        public State(string abbreviation, string name)
        {
            Abbreviation = abbreviation;
            Name = name;
        }

        [XmlAttribute("abbreviation")]
        public string Abbreviation { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}

using System.Xml.Serialization;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DrFirst
{
    /// <summary>A DrFirst message whose body is of type T.</summary>
    [XmlRoot("Message")]
    public class DrFirstMessage<T> where T : class
    {
        public T Body { get; set; }
    }
}

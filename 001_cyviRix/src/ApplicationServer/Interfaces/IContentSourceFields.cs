using System.Xml.Linq;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// Adds the printable fields of a designed form (its layout data) to a content source's field list.
    /// </summary>
    public interface IContentSourceFields
    {
        void AddFields(XElement fields, string controlName, string dataTag, string data);
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The specialties the prescriber/pharmacy directory gives a pharmacy (MasterPharmacy.SpecialtyTypeXML):
    /// one Specialty element per specialty, named by its Name attribute (Retail, MailOrder, Specialty, LongTerm).
    /// </summary>
    public class DirectorySpecialtyType
    {
        public class Specialty
        {
            public string Name { get; set; }
        }

        public List<Specialty> Specialtys { get; set; } = new List<Specialty>();

        /// <summary>The specialties of the column's XML; none when it is empty.</summary>
        public static DirectorySpecialtyType Parse(string xml)
        {
            var result = new DirectorySpecialtyType();
            if (!string.IsNullOrEmpty(xml))
            {
                result.Specialtys.AddRange(XElement.Parse(xml).DescendantsAndSelf("Specialty")
                    .Select(e => new Specialty { Name = (string)e.Attribute("Name") }));
            }
            return result;
        }

        public override string ToString()
        {
            return new XElement(nameof(DirectorySpecialtyType), Specialtys.Select(s => new XElement("Specialty", new XAttribute("Name", s.Name ?? string.Empty)))).ToString(SaveOptions.DisableFormatting);
        }
    }
}

/*
 * Shapes of the XML request sent to ConnectiveRx, with eCareRequest as the root and header, search
 * fields, practitioner and patient as child elements. XmlSerializer uses the property names
 * unchanged as element names, so their exact spelling and casing are part of the wire format.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FrameworkBO.WebServices.RestClients.ConnectiveRx.DTO
{
    public class immunization
    {
        /// <summary>
        /// The three immunization fields are written as attributes of each immunization element
        /// rather than as child elements.
        /// </summary>
        [XmlAttribute]
        public string value { get; set; }
        [XmlAttribute]
        public string mvx { get; set; }
        [XmlAttribute]
        public string date { get; set; }
    }

    public class ConnectiveRxPatientDTO
    {
        public string age { get; set; }
        public string dob { get; set; }     
        public string gender { get; set; }
    }

    public class eCareRequest
    {
        public HeaderDTO header { get; set; }
        public SearchFieldsDTO searchFields { get; set; }
        public PractitionerDTO practitioner { get; set; }
        public ConnectiveRxPatientDTO patient { get; set; }
        /// <summary>
        /// With the serializer's default list handling this becomes an immunizations wrapper
        /// holding one immunization element per entry; a null list writes no element.
        /// </summary>
        public List<immunization> immunizations { get; set; }
    }

    public class HeaderDTO
    {
        public string partnerId { get; set; }
        public string licenseKey { get; set; }
        public string applicationId { get; set; }
        public string institutionId { get; set; }
    }

    public class PractitionerDTO
    {
        public string practitionerid { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string street1 { get; set; }
        public string street2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zipCode { get; set; }
        public string phone { get; set; }
        public string npi { get; set; }
        public string dea { get; set; }
    }

    public class SearchFieldsDTO
    {
        public string searchtype { get; set; }
        public string searchterm { get; set; }
        public string searchcontentTypes { get; set; }
        public string searchformat { get; set; }
    }
}

/*
 * Builds request fragments in the gateway's v5 XML namespace from location, provider, patient and
 * state DTOs, and reads report links and error text back out of its XML responses. Each Map method
 * creates a root element and adds the required children first. It then adds each optional value
 * only when that value is non-null, so the order of the children follows the order of the Add
 * calls. No state is kept between calls, so the methods can be called in any order.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO;
using System.Linq;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth
{
    public static class ApprissHealthMappers
    {
        /// <summary>
        /// Name is always written, and DEANumber and NPINumber follow only when set. The Address
        /// element is added even when every address field is null, which gives an empty Address
        /// child.
        /// </summary>
        public static XElement MapLocationToXML(LocationDTO location)
        {
            XNamespace gatewayNamespace = "http://xml.appriss.com/gateway/v5";
            XElement requestXML = new XElement(gatewayNamespace + "Location",
                new XElement(gatewayNamespace + "Name", location.Name));

            if (location.DEA_Number != null)
            {
                XElement deaElement = new XElement(gatewayNamespace + "DEANumber", location.DEA_Number);
                requestXML.Add(deaElement);
            }

            if (location.NPI != null)
            {
                XElement npiElement = new XElement(gatewayNamespace + "NPINumber", location.NPI);
                requestXML.Add(npiElement);
            }

            XElement locationAdressXML = new XElement(gatewayNamespace + "Address");

            if (location.Address1 != null)
            {
                XElement streetElement = new XElement(gatewayNamespace + "Street", location.Address1);
                locationAdressXML.Add(streetElement);
            }

            if (location.Address2 != null)
            {
                // Address2 uses the same Street element name as Address1, so a location with both
                // lines produces two Street siblings in that order.
                XElement streetElementAdd2 = new XElement(gatewayNamespace + "Street", location.Address2);
                locationAdressXML.Add(streetElementAdd2);
            }

            if (location.City != null)
            {
                XElement cityElement = new XElement(gatewayNamespace + "City", location.City);
                locationAdressXML.Add(cityElement);
            }

            if (location.State != null)
            {
                XElement stateElement = new XElement(gatewayNamespace + "StateCode", location.State);
                locationAdressXML.Add(stateElement);
            }

            if (location.Zip != null)
            {
                XElement zipCodeElement = new XElement(gatewayNamespace + "ZipCode", location.Zip);
                locationAdressXML.Add(zipCodeElement);
            }

            requestXML.Add(locationAdressXML);

            return requestXML;
        }

        /// <summary>
        /// Role, FirstName and LastName are always emitted, and a null value there gives an empty
        /// element rather than being skipped. DEANumber and NPI, by contrast, are left out when
        /// null.
        /// </summary>
        public static XElement MapProviderToXML(ProviderDTO provider)
        {
            XNamespace gatewayNamespace = "http://xml.appriss.com/gateway/v5";
            XElement requestProviderXML = new XElement(gatewayNamespace + "Provider",
                    new XElement(gatewayNamespace + "Role", provider.Role),
                    new XElement(gatewayNamespace + "FirstName", provider.FirstName),
                    new XElement(gatewayNamespace + "LastName", provider.LastName)
                );

            if (provider.DEANumber != null)
            {
                XElement deaElement = new XElement(gatewayNamespace + "DEANumber", provider.DEANumber);
                requestProviderXML.Add(deaElement);
            }

            if (provider.NPI != null)
            {
                XElement npiElement = new XElement(gatewayNamespace + "NPINumber", provider.NPI);
                requestProviderXML.Add(npiElement);
            }

            return requestProviderXML;
        }

        /// <summary>
        /// Name (with First and Last), Birthdate and the optional SexCode come first. The address
        /// then follows the same pattern as MapLocationToXML: both address lines become Street
        /// elements, and Address is added even when it is empty.
        /// </summary>
        public static XElement MapPatientToXML(PatientDTO patient)
        {
            XNamespace gatewayNamespace = "http://xml.appriss.com/gateway/v5";
            XElement requestPatientXML = new XElement(gatewayNamespace + "Patient",
                new XElement(gatewayNamespace + "Name",
                    new XElement(gatewayNamespace + "First", patient.FirstName),
                    new XElement(gatewayNamespace + "Last", patient.LastName)
                ),
                new XElement(gatewayNamespace + "Birthdate", patient.Birthdate));

            if (patient.SexCode != null)
            {
                XElement sexCodeElement = new XElement(gatewayNamespace + "SexCode", patient.SexCode);
                requestPatientXML.Add(sexCodeElement);
            }

            XElement patientAddressXML = new XElement(gatewayNamespace + "Address");

            if (patient.Address1 != null)
            {
                XElement streetElement = new XElement(gatewayNamespace + "Street", patient.Address1);
                patientAddressXML.Add(streetElement);
            }

            if (patient.Address2 != null)
            {
                XElement streetElementAdd2 = new XElement(gatewayNamespace + "Street", patient.Address2);
                patientAddressXML.Add(streetElementAdd2);
            }

            if (patient.City != null)
            {
                XElement cityElement = new XElement(gatewayNamespace + "City", patient.City);
                patientAddressXML.Add(cityElement);
            }

            if (patient.State != null)
            {
                XElement stateElement = new XElement(gatewayNamespace + "StateCode", patient.State);
                patientAddressXML.Add(stateElement);
            }

            if (patient.Zip != null)
            {
                XElement zipCodeElement = new XElement(gatewayNamespace + "ZipCode", patient.Zip);
                patientAddressXML.Add(zipCodeElement);
            }

            requestPatientXML.Add(patientAddressXML);

            return requestPatientXML;
        }

        /// <summary>
        /// Emits one Pmp child for each state code, in list order; an empty list gives an empty
        /// RequestDestinations element.
        /// </summary>
        public static XElement MapStatesToXML(StatesDTO states)
        {
            XNamespace gatewayNamespace = "http://xml.appriss.com/gateway/v5";
            XElement stateXML = new XElement(gatewayNamespace + "RequestDestinations");
            foreach (string stateCode in states.states)
            {
                stateXML.Add(new XElement(gatewayNamespace + "Pmp", stateCode));
            }
            return stateXML;
        }

        /// <summary>
        /// Only the exact, case-sensitive value "patient" follows the
        /// PatientResponse/Report/ReportRequestURLs/ViewableReport path. Any other responseType
        /// reads ReportResponse/ReportLink instead.
        /// </summary>
        public static string ParseResponseLink(XDocument responseXML, string responseType)
        {
            XNamespace gatewayNamespace = "http://xml.appriss.com/gateway/v5";
            XElement link;
            if (responseType == "patient")
            {
                link = responseXML.Element(gatewayNamespace + "PatientResponse")
                    .Element(gatewayNamespace + "Report")
                    .Element(gatewayNamespace + "ReportRequestURLs")
                    .Element(gatewayNamespace + "ViewableReport");
            }
            else
            {
                link = responseXML.Element(gatewayNamespace + "ReportResponse")
                    .Element(gatewayNamespace + "ReportLink");
            }

            // When the final link element is absent, the result is an empty string rather than
            // null, so callers should test for "".
            if (link is not null)
            {
                return link.Value.ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Takes the first Message element anywhere in the document. If a Details element also
        /// exists, the result is the message, a space, then the details. Without Details it is
        /// "Error: " followed by the message, and with no Message at all it is just "Error".
        /// </summary>
        public static string ParseError(XDocument responseXML)
        {
            XNamespace gatewayNamespace = "http://xml.appriss.com/gateway/v5";
            var error = responseXML.Descendants(gatewayNamespace + "Message").FirstOrDefault();
            if (error is not null)
            {
                var details = responseXML.Descendants(gatewayNamespace + "Details").FirstOrDefault();
                if (details is not null)
                {
                    return error.Value.ToString() + " " + details.Value.ToString();
                }
                else
                {
                    return "Error: " + responseXML.Descendants(gatewayNamespace + "Message").Select(x => x.Value).FirstOrDefault();
                }

            }
            return "Error";
        }
    }
}

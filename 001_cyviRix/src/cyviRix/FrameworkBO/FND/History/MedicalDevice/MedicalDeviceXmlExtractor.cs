/*
 * Parses XML strings into the flat device models. GetMedicalDeviceData reads device attributes and
 * a UDI expiration date through a namespace prefix taken from the document.
 * GetMedicalDeviceUniqueDeviceData reads unprefixed NlmMedicalDeviceUdiDto elements. The methods
 * share no state, and each call builds its own XmlDocument. For non-empty input, every field
 * passes through HandleDoesNotExist, so the result holds either the node text or a message naming
 * the expected path, never null or empty strings.
 */
namespace cyviRix.FrameworkBO.FND.History.MedicalDevice
{
    using System;
    using System.Xml;

    /// <summary>
    /// Retrieves data from xml.
    /// </summary>
    public class MedicalDeviceXmlExtractor : CyviRixlDeviceXmlExtractor
    {
        /// <inheritdoc />
        public MedicalDeviceData GetMedicalDeviceData(string deviceXml)
        {
            var response = new MedicalDeviceData();

            // Null or empty input returns the object unfilled, so every property stays null rather
            // than carrying a does-not-exist message.
            if (String.IsNullOrEmpty(deviceXml))
            {
                return response;
            }

            var xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the input are not fetched
            // while loading.
            xmlDoc.XmlResolver = null;
            // Malformed XML makes LoadXml throw an XmlException, which is not caught here.
            xmlDoc.LoadXml(deviceXml);
            // The manager is needed because XPath cannot match namespaced elements by local name
            // without a bound prefix.
            var nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);

            if (xmlDoc.DocumentElement != null)
            {
                // The prefix is bound to the namespace of the root's first child, so the ns: paths
                // below match only when the device elements share that namespace; each path
                // searches the whole document via //.
                nsmgr.AddNamespace("ns", xmlDoc.DocumentElement.FirstChild.NamespaceURI);
            }

            // Each lookup takes the first matching node in document order. A missing node yields
            // null text, which HandleDoesNotExist turns into, for example,
            // "gudid.device.gmdnTerms.gmdn.GmdnPtName does not exist."
            var deviceNameNode = xmlDoc.SelectSingleNode("//ns:device/ns:gmdnTerms/ns:gmdn/ns:gmdnPTName", nsmgr);
            response.DeviceName = this.HandleDoesNotExist(deviceNameNode?.InnerText, "gudid.device.gmdnTerms.gmdn.GmdnPtName");

            var deviceDescriptionNode = xmlDoc.SelectSingleNode("//ns:device/ns:deviceDescription", nsmgr);
            response.DeviceDescription = this.HandleDoesNotExist(deviceDescriptionNode?.InnerText, "gudid.device.deviceDescription");

            var deviceMriSafetyStatusNode = xmlDoc.SelectSingleNode("//ns:device/ns:MRISafetyStatus", nsmgr);
            response.MriSafetyStatus = this.HandleDoesNotExist(deviceMriSafetyStatusNode?.InnerText, "gudid.device.MRISafetyStatus");

            var deviceLatexContainsNode = xmlDoc.SelectSingleNode("//ns:device/ns:labeledContainsNRL", nsmgr);
            response.ContainsNaturalRubberLatex = this.HandleDoesNotExist(deviceLatexContainsNode?.InnerText, "gudid.device.labeledContainsNRL");

            var companyNameNode = xmlDoc.SelectSingleNode("//ns:device/ns:companyName", nsmgr);
            response.CompanyName = this.HandleDoesNotExist(companyNameNode?.InnerText, "gudid.device.companyName");

            var brandNameNode = xmlDoc.SelectSingleNode("//ns:device/ns:brandName", nsmgr);
            response.BrandName = this.HandleDoesNotExist(brandNameNode?.InnerText, "gudid.device.brandName");

            var modelNumberNode = xmlDoc.SelectSingleNode("//ns:device/ns:versionModelNumber", nsmgr);
            response.ModelNumber = this.HandleDoesNotExist(modelNumberNode?.InnerText, "gudid.device.versionModelNumber");

            var deviceHctpNode = xmlDoc.SelectSingleNode("//ns:device/ns:deviceHCTP", nsmgr);
            response.DeviceHctp = this.HandleDoesNotExist(deviceHctpNode?.InnerText, "gudid.device.deviceHCTP");

            // This path uses the same "ns" prefix as the device paths, so it matches udi and
            // expirationDate elements in that namespace.
            var expirationDate = xmlDoc.SelectSingleNode("//ns:udi/ns:expirationDate", nsmgr);
            response.ExpirationDate = this.HandleDoesNotExist(expirationDate?.InnerText, "gudid.udi.ExpirationDate");

            return response;
        }

        /// <inheritdoc />
        public MedicalDeviceUniqueDeviceData GetMedicalDeviceUniqueDeviceData(string uniqueDeviceXml)
        {
            var response = new MedicalDeviceUniqueDeviceData();

            // As above, empty input gives an object whose properties are all null.
            if (String.IsNullOrEmpty(uniqueDeviceXml))
            {
                return response;
            }

            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(uniqueDeviceXml);
            var nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);

            if (xmlDoc.DocumentElement != null)
            {
                // This binding is made, but the NlmMedicalDeviceUdiDto paths below carry no
                // prefix, so they match only elements outside any namespace.
                nsmgr.AddNamespace("ns", xmlDoc.DocumentElement.FirstChild.NamespaceURI);
            }

            // ExpirationDate is looked up under an NlmMedicalDeviceUdiDto anywhere in the
            // document; if several such elements exist, the first one's value is used.
            var xpathExpiration = "//NlmMedicalDeviceUdiDto/ExpirationDate";
            var expiration = xmlDoc.SelectSingleNode(xpathExpiration, nsmgr);
            response.ExpirationDate = this.HandleDoesNotExist(expiration?.InnerText, "NlmMedicalDeviceUdiDto.ExpirationDate");

            var xpathUniqueDeviceId = "//NlmMedicalDeviceUdiDto/UniqueDeviceIdentifier";
            var uniqueDeviceId = xmlDoc.SelectSingleNode(xpathUniqueDeviceId, nsmgr);
            response.UniqueDeviceIdentifier = this.HandleDoesNotExist(uniqueDeviceId?.InnerText, "NlmMedicalDeviceUdiDto.UniqueDeviceIdentifier");

            var xpathLotNumber = "//NlmMedicalDeviceUdiDto/LotNumber";
            var lotNumber = xmlDoc.SelectSingleNode(xpathLotNumber, nsmgr);
            response.LotNumber = this.HandleDoesNotExist(lotNumber?.InnerText, "NlmMedicalDeviceUdiDto.LotNumber");

            var xpathManufactureDate = "//NlmMedicalDeviceUdiDto/ManufacturingDate";
            var manufactureDate = xmlDoc.SelectSingleNode(xpathManufactureDate, nsmgr);
            response.ManufacturingDate = this.HandleDoesNotExist(manufactureDate?.InnerText, "NlmMedicalDeviceUdiDto.ManufacturingDate");

            var xpathIssuingAgency = "//NlmMedicalDeviceUdiDto/IssuingAgency";
            var issuingAgency = xmlDoc.SelectSingleNode(xpathIssuingAgency, nsmgr);
            response.IssuingAgency = this.HandleDoesNotExist(issuingAgency?.InnerText, "NlmMedicalDeviceUdiDto.IssuingAgency");

            var xpathDonationId = "//NlmMedicalDeviceUdiDto/DonationId";
            var donationId = xmlDoc.SelectSingleNode(xpathDonationId, nsmgr);
            response.DonationId = this.HandleDoesNotExist(donationId?.InnerText, "NlmMedicalDeviceUdiDto.DonationId");

            var xpathSerialNumber = "//NlmMedicalDeviceUdiDto/SerialNumber";
            // Unprefixed paths do not consult the namespace manager, so leaving nsmgr out here
            // selects the same element it would with it.
            var serialNumber = xmlDoc.SelectSingleNode(xpathSerialNumber);
            response.SerialNumber = this.HandleDoesNotExist(serialNumber?.InnerText, "NlmMedicalDeviceUdiDto.SerialNumber");

            var xpathDeviceId = "//NlmMedicalDeviceUdiDto/DeviceIdentifier";
            var deviceId = xmlDoc.SelectSingleNode(xpathDeviceId);
            response.DeviceIdentifier = this.HandleDoesNotExist(deviceId?.InnerText, "NlmMedicalDeviceUdiDto.DeviceIdentifier");

            return response;
        }

        /// <summary>
        /// Add additional details to null ones indicating where it should be.
        /// </summary>
        /// <param name="elementText">Text retrieved from the Xml node.</param>
        /// <param name="elementName">The full element name indicating its expected location in the Xml.</param>
        /// <returns>The element text where it exists or an indication of where it should exist if not.</returns>
        private string HandleDoesNotExist(string elementText, string elementName)
        {
            // Whitespace-only text is kept as is, because only null or empty counts as missing.
            // For elementName "NlmMedicalDeviceUdiDto.LotNumber" and no LotNumber node, the result
            // is "NlmMedicalDeviceUdiDto.LotNumber does not exist."
            return String.IsNullOrEmpty(elementText) ? $"{elementName} does not exist." : elementText;
        }
    }
}

using System.Xml;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>One dispensed medication of a medication history download, as the history keeps it.</summary>
    public static class eRxMedicationHxItemV6R1
    {
        /// <summary>
        /// A SCRIPT message holding the history response with only this medication in it: the response's other
        /// medications are left out, its patient and prescriber stay.
        /// </summary>
        public static string ReconstructMessage(XmlNode rxHistoryResponse, XmlNode medicationDispensed)
        {
            var document = new XmlDocument();
            XmlElement message = document.CreateElement("Message");
            document.AppendChild(message);
            message.AppendChild(document.CreateElement("Header"));
            XmlElement body = document.CreateElement("Body");
            message.AppendChild(body);
            var response = (XmlElement)document.ImportNode(rxHistoryResponse, true);
            foreach (XmlNode medication in response.SelectNodes("MedicationDispensed"))
            {
                response.RemoveChild(medication);
            }
            response.AppendChild(document.ImportNode(medicationDispensed, true));
            body.AppendChild(response);
            return document.OuterXml;
        }
    }
}

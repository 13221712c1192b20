/*
 * Helpers for ePA poll responses: deserializing JSON into EpaPollResponse, converting any JSON to
 * an XDocument through Newtonsoft, and copying a response's authorization number onto a visit
 * medication. SetAuthorizationNumber acts only when the medication has a workflow status UID. It
 * fills AuthorCode on the SIG and on the serialized visit prescription, but only where each is
 * still empty.
 */
using System.Xml;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.Medication;
using Newtonsoft.Json;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    public class EpaJson
    {
        public static EpaPollResponse DeserializeResponse(string json)
        {
            EpaPollResponse result = JsonConvert.DeserializeObject<EpaPollResponse>(json);
            return result;
        }

        /// <summary>
        /// Converts generic Json string to XML
        /// </summary>
        /// <param name="json">any valid, not empty Json data</param>
        /// <returns>XDocument for the DataSet converted from Json</returns>
        public static XDocument JsonToXml(string json)
        {
            // The "Root" name wraps the JSON so that its top-level content sits under a single XML
            // document element.
            var xmlDoc = JsonConvert.DeserializeXmlNode(json, "Root");

            // we need to return XDocument, not a generic XmlDocument or XmlDataDocument
            return XDocument.Parse(xmlDoc.OuterXml);
        }

        public static void SetAuthorizationNumber(RelVisitMedication rvm, EpaPollResponse response)
        {
            IPrescribeService prescribeService = new PrescribeService();

            // When the workflow status UID is empty, the method returns without changing anything.
            if (rvm.RxWorkflowStatusUid != System.Guid.Empty)
            {
                string authorCode = response.GetAuthorizationNumber();
                if (!string.IsNullOrEmpty(authorCode))
                {
                    // An author code that is already present is never overwritten.
                    if (string.IsNullOrEmpty(rvm.MedicationSIG.AuthorCode))
                    {
                        rvm.MedicationSIG.AuthorCode = authorCode;
                    }

                    if (rvm.RxWorkflowXML != null && !string.IsNullOrEmpty(rvm.RxWorkflowXML.VisitPrescription))
                    {
                        var visitPrescriptionDto = prescribeService.DeserializeVisitPrescriptionDto(rvm.RxWorkflowXML.VisitPrescription);
                        if (string.IsNullOrEmpty(visitPrescriptionDto.AuthorCode))
                        {
                            visitPrescriptionDto.AuthorCode = authorCode;
                            // The prescription is re-serialized and the workflow XML marked
                            // changed only when its code was filled here, so an untouched record
                            // is not flagged.
                            rvm.RxWorkflowXML.VisitPrescription = prescribeService.SerializeVisitPrescriptionDto(visitPrescriptionDto, false);
                            rvm.RxWorkflowXML.SetChanged(true);
                        }
                    }
                }
            }
        }

    }
}

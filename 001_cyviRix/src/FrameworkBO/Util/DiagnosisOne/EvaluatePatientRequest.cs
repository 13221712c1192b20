/*
 * Builds one HL7 v3 batch message for a patient batch: a single MCCI_IN200100 root, then one
 * RCMR_IN000002UV01 child per patient whose generated C-CDA succeeds, each carrying that document
 * as CDATA. Create drives the flow. For each patient, GenerateCcda stores the document and its
 * errors in instance fields that CreateRCMR_IN000002UV01 reads right after, so the two must run in
 * that order. The caller's lookup dictionary and results counter are updated in place, which lets
 * patients already added be skipped. Every creationTime uses the time captured in the constructor,
 * and ToXml exposes the same document being filled.
 */
using Framework.Activation;
using FrameworkBO.Util.Cat1Config;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Data;
using Ionic.Zip;


namespace FrameworkBO.Util.DiagnosisOne
{
    internal class EvaluatePatientRequest
    {
        private readonly EvaluatePatientResults evaluatePatientResults;
        private readonly IFileSaver fileSaver;
        /// <summary>
        /// Maps a patient's ExternalID to its PersonUid; owned by the caller and grown by Create,
        /// so a patient whose ExternalID is already present is not sent again.
        /// </summary>
        private readonly Dictionary<string, Guid> patientUidLookup;
        private readonly XmlDocument xmlMcc;
        /// <summary>
        /// Captured once, so the root and every per-patient message carry the same creationTime.
        /// </summary>
        private DateTime currentTime;
        /// <summary>
        /// Together with generatedCcda, holds only the output of the latest GenerateCcda call; each
        /// patient overwrites both.
        /// </summary>
        private string errorsFromCcda;
        private string generatedCcda;

        /// <summary>
        /// These fixed identifiers fill the id, interactionId and sender device id roots; the
        /// receiver device uses its own fixed OID instead.
        /// </summary>
        private const string DralanoRoot = "A0A4D6DD-D41B-4305-A52E-425D0C12FD68";
        private const string InteractionId = "59A65FA6-B9C6-42FB-AB24-E8B365F24EF4";
        private const string ClientApplicationId = "BA881E10-C6FD-4C4C-B60B-06C9AF771380";

        public EvaluatePatientRequest(Dictionary<string, Guid> patientUidLookup, IFileSaver fileSaver, EvaluatePatientResults evaluatePatientResults)
        {
            this.patientUidLookup = patientUidLookup;
            xmlMcc = new XmlDocument();
            this.evaluatePatientResults = evaluatePatientResults;
            currentTime = DateTime.Now;
            this.fileSaver = fileSaver;
        }

        /// <summary>
        /// Returns the live document, not a copy; it is empty until Create runs.
        /// </summary>
        public XmlDocument ToXml
        {
            get { return xmlMcc; }
        }

        /// <summary>
        /// Call once per instance: a second call would append another root element, which
        /// XmlDocument rejects with InvalidOperationException.
        /// </summary>
        public void Create(ObjectContext objectContext, PatientBatch patientBatch)
        {
            PatientFactory patientFactory =
                new PatientFactory(objectContext);

            // The root must exist before the loop so that each patient message is appended under
            // DocumentElement.
            CreateMCCI_IN200100(xmlMcc);

            foreach (PatientBatch.BatchPatient patient in patientBatch.BatchPatients)
            {
                Patient patientCDS = patientFactory.FindObject(patient.PatientUid);
                // Patients that are not found are counted as unsuccessful and produce no message.
                if (patientCDS == null)
                {
                    evaluatePatientResults.Unsuccessful++;
                    continue;
                }

                // Patients already in the lookup are skipped without being counted.
                if (patientUidLookup.ContainsKey(patientCDS.ExternalID))
                {
                    continue;
                }

                // Guid.Empty makes GenerateCcda fall back to the default C-CDA section.
                if (!GenerateCcda(objectContext, patient, Guid.Empty, patientCDS.Person.FullName))
                {
                    // A patient whose C-CDA has errors is not added to the lookup, so a later
                    // batch can include it again.
                    evaluatePatientResults.Unsuccessful++;
                    continue;
                }

                // Added only after success and after the ContainsKey check, so Add never meets a
                // duplicate key.
                patientUidLookup.Add(patientCDS.ExternalID, patientCDS.PersonUid);

                // Reads the fields GenerateCcda just filled; work placed between these two calls
                // could pair a message with the wrong document.
                CreateRCMR_IN000002UV01(xmlMcc, patient.BatchId);
            }
        }

        private void CreateMCCI_IN200100(XmlDocument xmlDoc)
        {
            // Elements use urn:hl7-org:v3 with no prefix, so the root carries a default namespace
            // that its children share.
            XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "MCCI_IN200100", "urn:hl7-org:v3");

            XmlAttribute attribute = xmlDoc.CreateAttribute("ITSVersion");
            attribute.Value = "XML_1.0";
            root.Attributes.Append(attribute);
            // Only declares the ns2 prefix for the sdtc namespace; no element built here uses that
            // prefix.
            attribute = xmlDoc.CreateAttribute("xmlns:ns2");
            attribute.Value = "urn:hl7-org:sdtc";
            root.Attributes.Append(attribute);

            XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "id", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            attribute.Value = DralanoRoot;
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "typeId", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            attribute.Value = "2.16.840.1.113883.1.3";
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "creationTime", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("value");
            // Local time in 14 digits with no zone offset: a time of 3:05:09 PM ends in 150509.
            attribute.Value = currentTime.ToString("yyyyMMddHHmmss");
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "responseModeCode", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("code");
            attribute.Value = "I";
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "interactionId", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            attribute.Value = InteractionId;
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "receiver", "urn:hl7-org:v3");
            root.AppendChild(node);
            node = xmlDoc.CreateNode(XmlNodeType.Element, "device", "urn:hl7-org:v3");
            // LastChild is the receiver just appended and LastChild.LastChild is its device, so
            // the id lands at receiver/device/id; this relies on the order of appends.
            root.LastChild.AppendChild(node);
            node = xmlDoc.CreateNode(XmlNodeType.Element, "id", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            attribute.Value = "2.16.840.1.113883.4.49";
            node.Attributes.Append(attribute);
            attribute = xmlDoc.CreateAttribute("extension");
            attribute.Value = "smartConsult.PES.V2";
            node.Attributes.Append(attribute);
            root.LastChild.LastChild.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "sender", "urn:hl7-org:v3");
            root.AppendChild(node);
            node = xmlDoc.CreateNode(XmlNodeType.Element, "device", "urn:hl7-org:v3");
            root.LastChild.AppendChild(node);
            node = xmlDoc.CreateNode(XmlNodeType.Element, "id", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            attribute.Value = ClientApplicationId;
            node.Attributes.Append(attribute);
            root.LastChild.LastChild.AppendChild(node);

            xmlDoc.AppendChild(root);
        }

        private void CreateRCMR_IN000002UV01(XmlDocument xmlDoc, string batchId)
        {
            XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "RCMR_IN000002UV01", "urn:hl7-org:v3");

            XmlAttribute attribute = xmlDoc.CreateAttribute("ITSVersion");
            attribute.Value = "XML_1.0";
            root.Attributes.Append(attribute);

            XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "id", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            // The batch id from the patient entry becomes the root of this message's id.
            attribute.Value = batchId;
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "typeId", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            attribute.Value = "2.16.840.1.113883.1.3";
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "creationTime", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("value");
            attribute.Value = currentTime.ToString("yyyyMMddHHmmss");
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "interactionId", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            attribute.Value = InteractionId;
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "processingCode", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("code");
            attribute.Value = "P";
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "processingModeCode", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("code");
            attribute.Value = "T";
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "acceptAckCode", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("code");
            attribute.Value = "AL";
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "receiver", "urn:hl7-org:v3");
            root.AppendChild(node);
            node = xmlDoc.CreateNode(XmlNodeType.Element, "device", "urn:hl7-org:v3");
            root.LastChild.AppendChild(node);
            node = xmlDoc.CreateNode(XmlNodeType.Element, "id", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            attribute.Value = "2.16.840.1.113883.4.49";
            node.Attributes.Append(attribute);
            attribute = xmlDoc.CreateAttribute("extension");
            attribute.Value = "smartConsult.PES.V2";
            node.Attributes.Append(attribute);
            root.LastChild.LastChild.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "sender", "urn:hl7-org:v3");
            root.AppendChild(node);
            node = xmlDoc.CreateNode(XmlNodeType.Element, "device", "urn:hl7-org:v3");
            root.LastChild.AppendChild(node);
            node = xmlDoc.CreateNode(XmlNodeType.Element, "id", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("root");
            attribute.Value = ClientApplicationId;
            node.Attributes.Append(attribute);
            root.LastChild.LastChild.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "controlActProcess", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("moodCode");
            attribute.Value = "RQO";
            node.Attributes.Append(attribute);
            attribute = xmlDoc.CreateAttribute("classCode");
            attribute.Value = "ACTN";
            node.Attributes.Append(attribute);
            root.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "code", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("displayName");
            attribute.Value = "EVALUATION AND MANAGEMENT NOTE";
            node.Attributes.Append(attribute);
            attribute = xmlDoc.CreateAttribute("codeSystem");
            attribute.Value = "2.16.840.1.113883.6.1";
            node.Attributes.Append(attribute);
            attribute = xmlDoc.CreateAttribute("code");
            attribute.Value = "34109-9";
            node.Attributes.Append(attribute);
            root.LastChild.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "text", "urn:hl7-org:v3");
            attribute = xmlDoc.CreateAttribute("mediaType");
            attribute.Value = "text/plain";
            node.Attributes.Append(attribute);
            root.LastChild.AppendChild(node);

            // The removed block contains its own CDATA section, and one CDATA section cannot hold
            // another because the inner "]]>" would end the outer one.
            string innerCDATA = RemoveCDATA(generatedCcda);
            XmlCDataSection cdata = xmlDoc.CreateCDataSection(innerCDATA);
            root.LastChild.LastChild.AppendChild(cdata);

            // The root from CreateMCCI_IN200100 is normally present, so the message nests under
            // it; the else branch makes this message the root only when none exists.
            if (xmlDoc.DocumentElement != null)
            {
                xmlDoc.DocumentElement.AppendChild(root);
            }
            else
            {
                xmlDoc.AppendChild(root);
            }
        }

        /// <summary>
        /// Builds the C-CDA through a creator type loaded by name at run time, so the PQRSUtil
        /// assembly must be resolvable when this runs.
        /// </summary>
        private bool GenerateCcda(ObjectContext objectContext, PatientBatch.BatchPatient batchPatient,
            Guid cdaSectionUid, string patientName,
            string purpose = "C-CDA for Clinical Decision Support")
        {
            Cat1DocumentCreationArguments args =
                new Cat1DocumentCreationArguments(SystemGuid.ListRuleMeasureCcdaCcdDocumentTypeUid, purpose, true, true)
                {
                    CdaSectionUid = (cdaSectionUid != Guid.Empty ? cdaSectionUid : SystemGuid.CdaSectionCcda),
                    PatientUid = batchPatient.PatientUid,
                    VisitUid = batchPatient.VisitUid
                };

            ICat1DocumentCreator creator = (ICat1DocumentCreator)TypeResolver.CreateInstance("PQRSUtil.Cat1.Cat1DocumentCreator, PQRSUtil");

            Cat1GeneratedDocument document = creator.GenerateCat1Document(objectContext, args, string.Empty);

            // The errors and the document are kept even when creation fails, and the file is still
            // saved before false is returned.
            errorsFromCcda = document.Errors;
            generatedCcda = document.Document;

            if (!IsValidXmlString(generatedCcda))
            {
                generatedCcda = RemoveInvalidXmlChars(generatedCcda);
            }

            // patientName is used only to name the saved file.
            SaveCcdaToFile(patientName);

            // Success means no error text at all; a non-empty document that comes with any error
            // text still counts as a failure.
            return string.IsNullOrEmpty(errorsFromCcda);
        }

        private string RemoveInvalidXmlChars(string text)
        {
            // Tests one char at a time and drops each one that IsXmlChar rejects.
            var validXmlChars = text.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray();
            return new string(validXmlChars);
        }

        /// <summary>
        /// VerifyXmlChars throws on the first invalid character; the catch turns that into false.
        /// </summary>
        private bool IsValidXmlString(string text)
        {
            try
            {
                XmlConvert.VerifyXmlChars(text);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void SaveCcdaToFile(string patientName)
        {
            // Saving is skipped when there is no file saver or when no document was produced.
            if (fileSaver == null || string.IsNullOrEmpty(generatedCcda))
            {
                return;

            }
            fileSaver.SaveGeneratedCcdaToFile(generatedCcda, patientName);
        }

        private string RemoveCDATA(string inputXml)
        {
            const string targetString = "<text><table border=\"1\" width=\"100%\"><thead><tr><th></th><th><![CDATA";

            string returnXml = inputXml;
            // Only the first occurrence is handled, and a match at index 0 is left in place
            // because the test below requires a positive index.
            int startIndex = inputXml.IndexOf(targetString);

            if (startIndex > 0)
            {
                int endIndex = inputXml.IndexOf("</text>", startIndex);
                if (endIndex > 0)
                {
                    // Adds 7, the length of "</text>", so the closing tag is removed too: a block
                    // starting at 100 with "</text>" at 500 loses the 407 characters from 100 to
                    // 506.
                    endIndex = endIndex + 7;
                    returnXml = inputXml.Remove(startIndex, endIndex - startIndex);
                }
            }

            return returnXml;
        }
    }
}

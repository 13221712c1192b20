/*
 * Turns one batch-evaluation response document into counts and stored decision-support records.
 * Process finds the single acknowledgement wrapper, then walks each message inside it. An accepted
 * message has its attached report parsed as a second document, and the patient id in that report
 * is looked up in the shared id map; a record is created for the matching patient. A rejected
 * message is counted, and its error text is stored as a record only when the map holds one
 * patient. Counts accumulate in the caller's results object.
 */
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using cyviRix.Framework.Exceptions;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DiagnosisOne
{
    class EvaluatePatientResponse
    {
        /// <summary>
        /// Maps a patient id extension to the patient's Guid; the requester creates this map once
        /// and passes it to every request and response, so entries persist across batches.
        /// </summary>
        private readonly Dictionary<string, Guid> processedPatientUids;

        public EvaluatePatientResponse(Dictionary<string, Guid> processedPatientUids)
        {
            this.processedPatientUids = processedPatientUids;
        }

        public void Process(ObjectContext objectContext, EvaluatePatientResults evaluatePatientResults, XmlDocument responseXml)
        {
            ClinicalDecisionSupportResultsFactory clinicalDecisionSupportResultsFactory = new ClinicalDecisionSupportResultsFactory(objectContext);
            var nsmgr = new XmlNamespaceManager(responseXml.NameTable);
            nsmgr.AddNamespace("cds", "urn:hl7-org:v3");
            // Matches by qualified name, so the element must carry the urn prefix; unless exactly
            // one such element exists, the method returns without changing any count.
            var messages = responseXml.GetElementsByTagName("urn:MCCI_IN200101");
            if (messages != null && messages.Count == 1)
            {
                var messagesNode = messages[0];
                var batchTotalNumberNode = messagesNode.SelectSingleNode("cds:batchTotalNumber", nsmgr);
                if (batchTotalNumberNode == null)
                {
                    // Without a batch count, the wrapper is treated as an error reply, and its
                    // text, when present, becomes the exception message.
                    if (messagesNode.InnerText.Length > 0)
                    {
                        throw new DeveloperException(messagesNode.InnerText);
                    }

                    throw new DeveloperException("Unable to Evaluate Patient - Parsing error in response file:/n" + responseXml.ToString());
                }

                // int.Parse throws on non-numeric text; the requester catches that per batch and
                // adds it to the error text.
                int batchTotalNumber = int.Parse(batchTotalNumberNode.Attributes["value"].Value);

                var messageNodes = messagesNode.SelectNodes("cds:message", nsmgr);
                // Counting example: one accepted message for a mapped patient plus one rejected
                // message give Successful 1 and Unsuccessful 1.
                foreach (XmlNode messageNode in messageNodes)
                {
                    var typeCodeNode = messageNode.SelectSingleNode("cds:acknowledgement/cds:typeCode", nsmgr);
                    if (typeCodeNode != null)
                    {
                        if (typeCodeNode.Attributes["code"].Value == "AA")
                        {
                            // Changing Successful through its setter also sets the save flag. An
                            // accepted message with no attachment text or no patient id stays
                            // counted as successful but creates no record.
                            evaluatePatientResults.Successful += 1;
                            var cdsReportNode = messageNode.SelectSingleNode("cds:attachment/cds:text", nsmgr);
                            if (cdsReportNode != null)
                            {
                                XmlDocument cdsReportDoc = new XmlDocument();
                                // The attachment text is itself an XML document; LoadXml throws if
                                // it is not well formed.
                                cdsReportDoc.LoadXml(cdsReportNode.InnerText);

                                var nsmgr2 = new XmlNamespaceManager(cdsReportDoc.NameTable);
                                nsmgr2.AddNamespace("cds", "urn:hl7-org:v3");

                                var patientIdNode = cdsReportDoc.SelectSingleNode("cds:ClinicalDocument/cds:recordTarget/cds:patientRole/cds:id", nsmgr2);
                                if (patientIdNode != null)
                                {
                                    var patientExtension = patientIdNode.Attributes["extension"].Value;
                                    if (processedPatientUids.ContainsKey(patientExtension))
                                    {
                                        Guid processedPatientUid = processedPatientUids[patientExtension];

                                        // The record lives in the shared object context and is
                                        // persisted only when the requester saves that context.
                                        var clinicalDecisionSupportResults = clinicalDecisionSupportResultsFactory.CreateObject();
                                        clinicalDecisionSupportResults.PatientUid = processedPatientUid;
                                        clinicalDecisionSupportResults.Response = cdsReportNode.InnerText;
                                        clinicalDecisionSupportResults.RequestGeneratedDateTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        // An accepted report for an unmapped patient moves from
                                        // Successful to Unsuccessful; the setter still sets the
                                        // save flag even when Successful returns to zero.
                                        evaluatePatientResults.Successful -= 1;
                                        evaluatePatientResults.Unsuccessful += 1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            evaluatePatientResults.Unsuccessful += 1;
                            // The error can be tied to a patient only when the map holds exactly
                            // one entry; with more entries, the rejected message is counted and
                            // nothing is stored.
                            if (typeCodeNode.Attributes["code"].Value == "AE" && processedPatientUids.Count == 1)
                            {
                                var error = messageNode.SelectSingleNode("cds:acknowledgement/cds:acknowledgementDetail/cds:text", nsmgr);
                                if (error != null)
                                {
                                    evaluatePatientResults.SaveRequired = true;
                                    var processedPatientUid = processedPatientUids.First().Value;

                                    var clinicalDecisionSupportResults = clinicalDecisionSupportResultsFactory.CreateObject();
                                    clinicalDecisionSupportResults.PatientUid = processedPatientUid;
                                    // The error text is escaped before insertion, so markup
                                    // characters in it stay as text inside the stored XML.
                                    clinicalDecisionSupportResults.Response = "<ClinicalDocument xmlns:urn='urn:hl7-org:v3' xmlns='urn:hl7-org:v3' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><error>" + System.Security.SecurityElement.Escape(error.InnerText) + "</error></ClinicalDocument>";
                                    clinicalDecisionSupportResults.RequestGeneratedDateTime = DateTime.Now;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

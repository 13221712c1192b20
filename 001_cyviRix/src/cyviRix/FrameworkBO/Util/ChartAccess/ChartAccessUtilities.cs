/*
 * Provides chart-access services for patients: loading restricted patient, visit and
 * observation-order uid lists, sending email with optional auditing, generating a CCD document as
 * XML or HTML, and sending Direct mail with a record-disclosure audit. Most public methods open
 * their own object context from an IDBContext and pass it to private helpers, so everything one
 * call does runs through one context. As a secured sync task, Start unpacks a four-element
 * parameter array and hands it to LoadRestrictedUidLists. The CCD path chains GenerateCcd, then
 * GetXsl and ConvertDocumentToHtml. Email sending and disclosure auditing go through the two
 * injected collaborators.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using Neo.Core;
using cyviRix.Framework;
using FrameworkBO.Util.Cat1Config;
using FrameworkBO.Util.ChartDocParsing;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.DirectMail;
using FrameworkBO.Util.DirectMail;
using cyviRix.FrameworkBO.Util.Email;

using cyviRix.FrameworkBO.Util.DisclosureReason;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.ChartAccess
{

    public class ChartAccessUtilities : Framework.Service.SecuredSyncTask
    {
        /// <summary>
        /// Supplies the email service for each context in SendEmail, so tests can swap in their own
        /// factory through the second constructor.
        /// </summary>
        private readonly IEmailSvcFactory _emailSvcFactory;

        /// <summary>
        /// Creates the record-disclosure audit that each Direct mail message is linked to.
        /// </summary>
        private readonly IRecordDisclosureAuditCreator _recordDisclosureAuditCreator;
        /// <summary>
        /// Put in front of the transformed HTML by ConvertDocumentToHtml, together with _sHtmlTag,
        /// after the output before its head element is cut away.
        /// </summary>
        private readonly string _sDocTypeTag = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
        private readonly string _sHtmlTag = "<html xmlns=\"http://www.w3.org/1999/xhtml\">";

        /// <summary>
        /// The parameterless constructor wires in the concrete email factory and audit creator.
        /// Code that needs other implementations uses the overload below.
        /// </summary>
        public ChartAccessUtilities() : this(new EmailSvcFactory(), new RecordDisclosureAuditCreator())
        {
        }

        public ChartAccessUtilities(IEmailSvcFactory emailSvcFactory, IRecordDisclosureAuditCreator recordDisclosureAuditCreator)
        {
            _emailSvcFactory = emailSvcFactory;
            _recordDisclosureAuditCreator = recordDisclosureAuditCreator;
        }

        /// <summary>
        /// Just to load only observation 
        /// </summary>
        public RestrictedPatientList LoadOnlyRestrictedObsservationOrderUids(
                 IDBContext dbContext,
                 Guid prmUserUid,
                 List<Guid> patientUids,
                 List<Guid> brokenGlassPatientUids,
                 List<Guid> brokenGlassVisitUids)
        {
            // The restriction list is built while the context is open and returned after the using
            // block disposes it.
            using (var oc = dbContext.GetObjectContext("ChartAccessUtilities", true))
            {

                var restrictions = new RestrictedPatientList();
                //here its true because we need only observation order list only 
                restrictions.LoadRestrictions(oc, prmUserUid, patientUids.ToArray(), true, false, brokenGlassPatientUids.ToArray(), brokenGlassVisitUids.ToArray());

                return restrictions;
            }
        }


        /// <summary>
        /// Wuen your call LoadRestrictions method In parameter pass "onlyObservation" false.That will load only patientUid/Visit Uids list
        /// </summary>
        public RestrictedPatientList LoadOnlyRestrictedPatientAndVisitUids(
            IDBContext dbContext,
            Guid prmUserUid,
            List<Guid> patientUids,
            List<Guid> brokenGlassPatientUids,
            List<Guid> brokenGlassVisitUids)
        {
            using (var oc = dbContext.GetObjectContext("ChartAccessUtilities", true))
            {

                var restrictions = new RestrictedPatientList();
                restrictions.LoadRestrictions(oc, prmUserUid,
                                           patientUids.ToArray(), false, false, brokenGlassPatientUids.ToArray(), brokenGlassVisitUids.ToArray());

                return restrictions;
            }
        }



        /// <param name="oc">The object context.</param>
        /// <param name="prmUserUid">The PRM user UID.</param>
        /// <param name="patientUids">The patient UIDs.</param>
        /// <param name="brokenGlassPatientUids">The broken glass patient UIDs.</param>
        /// <param name="brokenGlassVisitUids">The broken glass visit UIDs.</param>
        public RestrictedPatientList LoadRestrictedUidLists(ObjectContext oc, Guid prmUserUid,
            List<Guid> patientUids, List<Guid> brokenGlassPatientUids, List<Guid> brokenGlassVisitUids)
        {
            var restrictions = new RestrictedPatientList();
            // Unlike the two loaders above, this one uses a context the caller owns and does not
            // dispose it. Start is its caller in this class.
            restrictions.LoadRestrictions(oc, prmUserUid,
                                          patientUids.ToArray(), false, true, brokenGlassPatientUids.ToArray(), brokenGlassVisitUids.ToArray());
            return restrictions;
        }


        public bool SendEmailMessage(IDBContext dbContext, string mailFrom, string mailTo, string subject, string body, bool isBodyHtml)
        {
            using (var oc = dbContext.GetObjectContext("ChartAccessUtilities_SendEmailMessage", true))
            {
                // SendEmail catches failures and returns false, so this method reports failure
                // through its result, not by throwing.
                return SendEmail(oc, mailFrom, mailTo, subject, body, isBodyHtml);
            }
        }


        public bool SendEmailMessageWithAudit(IDBContext dbContext, string mailFrom, string mailTo, string subject, string body, bool isBodyHtml, string toPersonUid, string toPersonFullName, string emailName, string prmUserUid)
        {
            using (var oc = dbContext.GetObjectContext("ChartAccessUtilities_SendEmailMessageWithAudit", true))
            {
                // The mail is sent before the audit is written, so the audit notes can record
                // whether sending worked.
                bool isSuccessful = SendEmail(oc, mailFrom, mailTo, subject, body, isBodyHtml);

                // An audit is written only when both the recipient uid and the user uid are
                // non-empty. Otherwise the send result comes back unchanged and nothing is saved.
                if (!string.IsNullOrEmpty(toPersonUid) && !string.IsNullOrEmpty(prmUserUid))
                {
                    try
                    {
                        // A uid string that is not a valid Guid throws here. The catch below then
                        // returns false even if the email was sent.
                        Guid toPersonUidGuid = new Guid(toPersonUid);
                        Guid prmUserUidGuid = new Guid(prmUserUid);
                        string notes = string.Empty;

                        if (isSuccessful)
                            notes = emailName + " Internet email successfully sent to " + toPersonFullName + ".";
                        else
                            notes = emailName + " was not sent to " + toPersonFullName + ".  Web service failed to send Internet email.  Please contact product support.";

                        // The notes text depends on the send result. For example, a successful
                        // send gives the email name followed by "Internet email successfully sent
                        // to" and the recipient's full name.
                        Auditing.WriteAudit(oc, string.Empty, prmUserUidGuid, toPersonUidGuid, "patientEmail", notes, "Patient Portal");
                        // Saving is part of the try block, so a failure while saving also turns
                        // the result into false.
                        oc.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        Logging.LogException(ex.Message, ex);
                        isSuccessful = false;
                    }
                }

                return isSuccessful;
            }
        }



        private bool SendEmail(ObjectContext oc, string mailFrom, string mailTo, string subject, string body, bool isBodyHtml)
        {
            // The result starts out true but is always overwritten, either by the service's own
            // result or by false in the catch.
            bool isSuccessful = true;
            try
            {
                // Getting the service is inside the try as well, so a factory failure is logged
                // and reported as false instead of being thrown.
                IEmailSvc emailSvc = _emailSvcFactory.GetEmailSvc(oc);

                isSuccessful = emailSvc.SendEmail(oc, mailFrom, mailTo, subject, body, isBodyHtml);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex.Message, ex);
                isSuccessful = false;
            }
            return isSuccessful;
        }


        public override object Start(IDBContext dbContext, params object[] parameters)
        {
            RestrictedPatientList restrictions = null;

            // Exactly four parameters are required, in this order: user uid as Guid, then patient,
            // broken-glass patient and broken-glass visit uid lists as List of Guid. Any other
            // count returns null, while elements of the wrong type make the casts below throw
            // InvalidCastException.
            if (parameters == null || parameters.Length != 4)
            {
                restrictions = null;
                return restrictions;
            }
            else
            {
                using (var oc = dbContext.GetObjectContext("ContentSourceBase", true))
                {
                    restrictions = LoadRestrictedUidLists(
                          oc,(Guid)parameters[0],  // prmUserUid,
                      (List<Guid>)parameters[1], //patientUids
                                                 (List<Guid>)parameters[2], // brokenGlassPatientUids
                        (List<Guid>)parameters[3]); //brokenGlassVisitUids

                }
            }

            return restrictions;
        }

       
        /// <summary>
        /// Turns CCD XML into HTML with the stylesheet stored for the C-CDA CCD document type,
        /// whatever type the input actually is.
        /// </summary>
        private string ConvertDocumentToHtml(IDBContext idbContext, string xmlCcd)
        {
            StringBuilder sb = new StringBuilder();
            // The same Encoding.UTF8 is used for both writing and reading the bytes. This keeps
            // the round trip lossless for all characters in the document.
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xmlCcd)))
            {
                XPathDocument document = new XPathDocument(new StreamReader(ms, Encoding.UTF8));
                XmlDocument xsl = GetXsl(XMLChartDocumentType.CCDA_CCD, idbContext);

                XslCompiledTransform xslTrans = new XslCompiledTransform();
                xslTrans.Load(xsl);

                // The writer fills sb, and the HTML text is read from sb once the transform has
                // run.
                XmlWriter writer = XmlWriter.Create(sb);
                xslTrans.Transform(document, writer);

                string retVal = sb.ToString();

                if (!string.IsNullOrEmpty(retVal))
                {
                    // Everything before the first head element is cut off, and a fixed doctype and
                    // html opening tag are put in its place. If head is missing (-1) or sits at
                    // index 0, nothing is removed, but both tags are still added.
                    int cutTo = retVal.IndexOf("<head>");

                    if (cutTo > 0)
                    {
                        retVal = retVal.Remove(0, cutTo);
                    }
                    retVal = _sDocTypeTag + _sHtmlTag + retVal;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Returns a two-element array: index 0 holds error text and index 1 holds the document.
        /// Both start empty, so a caller always gets two non-null strings.
        /// </summary>
        public string[] GetCCDDocument(IDBContext idbContext, Guid patientUid, string purpose, Guid cdaSectionUid, bool returnHtml = false, DateTime? startDate = default(DateTime?), DateTime? endDate = default(DateTime?))
        {
            var docs = new string[2] { string.Empty, string.Empty };

            try
            {
                var generatedCcd = GenerateCcd(idbContext, patientUid, purpose, cdaSectionUid, startDate, endDate);

                docs[0] = generatedCcd.Errors;
                string xmlCcda = generatedCcd.Document;

                // HTML is produced only when asked for and when generation reported no errors. If
                // errors are present, index 1 carries the raw XML even when HTML was requested.
                if (returnHtml && string.IsNullOrEmpty(generatedCcd.Errors))
                {
                    string html = ConvertDocumentToHtml(idbContext, xmlCcda);
                    docs[1] = html;
                }
                else
                {
                    docs[1] = xmlCcda;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the HTML transform, is wrapped in an error
                // element built from the exception's full ToString text. Index 1 keeps whatever
                // was set before the throw.
                docs[0] = string.Format("<error>{0}</error>", ex);
            }
            return docs;
        }


        /// <summary>
        /// Maps the document type to a stored configuration uid and loads its XSL. An unmapped type
        /// or an empty stored stylesheet returns a new, empty XmlDocument and not null.
        /// </summary>
        public XmlDocument GetXsl(XMLChartDocumentType docType, IDBContext idbContext)
        {
            var xsl = new XmlDocument();
            Guid documentTypeGuid;
            switch (docType)
            {
                // CCD and C32_CCD both use the C32 CCD configuration.
                case XMLChartDocumentType.CCD:
                case XMLChartDocumentType.C32_CCD:
                    {
                        documentTypeGuid = ClinicalDocumentType.C32_CCD_DOCUMENTTYPEUID;
                        break;
                    }
                case XMLChartDocumentType.CCDA_CCD:
                    {
                        documentTypeGuid = ClinicalDocumentType.CCDA_CCD_DOCUMENTTYPEUID;
                        break;
                    }
                case XMLChartDocumentType.QRDA:
                    {
                        documentTypeGuid = ClinicalDocumentType.QRDA_DOCUMENTTYPEUID;
                        break;
                    }
                default:
                    {
                        documentTypeGuid = Guid.Empty;
                        break;
                    }
            }

            if (documentTypeGuid != Guid.Empty)
            {
                using (var oc = idbContext.GetObjectContext("PatientPortal_RetrieveCCDA_XSL", true))
                {
                    var con = new Cat1DocumentConfigurationLookup();
                    // The result of Lookup is used without a null check.
                    Cat1DocumentConfiguration _cat1Config = con.Lookup(oc, documentTypeGuid);

                    string xslContent = _cat1Config.Cat1Xsl;

                    if (!string.IsNullOrEmpty(xslContent))
                    {
                        xsl.LoadXml(xslContent);
                    }
                }
            }
            return xsl;
        }


        private Cat1GeneratedDocument GenerateCcd(IDBContext dbContext, Guid patientUid, string purpose, Guid cdaSectionUid, DateTime? startDate = default(DateTime?), DateTime? endDate = default(DateTime?))
        {
            // The document type comes from the CDA section uid, so cdaSectionUid decides what kind
            // of document is produced.
            var documentTypeGuid = ClinicalDocumentType.GetDocumentTypeFromCdaSectionGuid(cdaSectionUid);
            var args = new Cat1DocumentCreationArguments(documentTypeGuid, purpose, true, true)
            {
                CdaSectionUid = cdaSectionUid,
                PatientUid = patientUid,
                StartDate = startDate,
                EndDate = endDate
            };

            // The creator is resolved by type name when the code runs, not referenced at compile
            // time. If the resolved type does not implement ICat1DocumentCreatorUsingIdbContext,
            // the cast throws InvalidCastException.
            ICat1DocumentCreatorUsingIdbContext c = (ICat1DocumentCreatorUsingIdbContext)global::Framework.Activation.TypeResolver.CreateInstance("PQRSUtil.Cat1.Service.Cat1DocumentCreatorUsingIdbContext, PQRSUtil");
            return c.GenerateCat1Document(dbContext, args, string.Empty);
        }





        /// <summary>
        /// Creates the disclosure audit first so that its uid can be stored on the outgoing
        /// message, then builds the message and attachment and sends them in the same context.
        /// </summary>
        public void SendDirectMailMessage(IDBContext dbContext, Guid patientUid, string fromDirectMailUserPassword, string toAddress, string fromAddress, Guid providerUid, string subject, string message, Guid transmissionConfigurationUid, string fileName, bool isStructuredDocument, string contentType, string document)
        {
            using (var oc = dbContext.GetObjectContext("ChartAccessUtilities_SendDirectMailMessage", true))
            {
                Guid recordDisclosureAuditUid = CreateRecordDisclosureAudit(oc, patientUid, providerUid, toAddress, fromAddress);

                DirectMailSender sender = new DirectMailSender();
                DirectMailMessage directMailMessageSent = sender.CreateDirectMailMessage(fromDirectMailUserPassword, toAddress, fromAddress, subject, message,
                                                            transmissionConfigurationUid, recordDisclosureAuditUid, oc);
                IList<DirectMessageOutboundAttachment> directMessageOutboundAttachments =
                     sender.CreateOutboundAttachment(document, isStructuredDocument, Guid.Empty, patientUid, fileName, contentType);

                sender.Send(oc, directMailMessageSent, directMessageOutboundAttachments);
                // SaveChanges runs only after Send returns, so if sending throws, the audit and
                // message changes in this context are not saved by this method.
                oc.SaveChanges();
            }
        }

        /// <summary>
        /// Builds the audit data for a patient-released, electronic, third-party disclosure to the
        /// Direct address and passes it to the injected creator. The returned uid is read from
        /// creationData after CreateAudit has run.
        /// </summary>
        private Guid CreateRecordDisclosureAudit(ObjectContext objectContext, Guid patientUid, Guid providerUid, string toDirectMailAddress, string fromDirectMailAddress)
        {
            // Both the disclosure date and the requested date are today's local date with the time
            // removed.
            var creationData = new RecordDisclosureAuditCreationData(patientUid, GetDisclosureBy(objectContext, patientUid, providerUid))
            {
                DisclosureDate = DateTime.Now.Date,
                PatientUid = patientUid,
                DisclosedTo = toDirectMailAddress,
                DisclosedToDescription = "DirectEmail: " + toDirectMailAddress,
                DisclosureDescription = GetDisclosureDescription(objectContext, patientUid, fromDirectMailAddress),
                DisclosureReason = GetDisclosureReason(objectContext, SystemGuid.ListDisclosureReasonReleasedByPatient),
                IsPortal = RecordDisclosureAuditBase.IsPortals.IsPortal,
                DisclosureMethod = RecordDisclosureAuditBase.DisclosureMethods.Electronic,
                DisclosureType = RecordDisclosureAuditBase.DisclosureTypes.ThirdPartyDisclosure,
                RecipientType = RecordDisclosureAuditBase.RecipientTypes.Other,
                Status = RecordDisclosureAuditBase.Statuss.Released,
                RequestedDate = DateTime.Now.Date,
                DisclosureReasonUid = SystemGuid.ListDisclosureReasonReleasedByPatient,
                DocumentName = "Generated CCD document"
            };

            _recordDisclosureAuditCreator.CreateAudit(objectContext, creationData);
            return creationData.RecordDisclosureAuditUid;
        }

        /// <summary>
        /// Picks the "disclosed by" text in three steps. With no patient found the text is just
        /// "Patient". With a patient but no provider it is "Patient: " plus the patient's name.
        /// With both it is the patient's name followed by the provider's name in parentheses.
        /// </summary>
        private string GetDisclosureBy(ObjectContext objectContext, Guid patientUid, Guid providerUid)
        {
            Person patient = new PersonFactory(objectContext).FindObject(patientUid);
            Person provider = new PersonFactory(objectContext).FindObject(providerUid);

            if (patient == null)
            {
                return "Patient";
            }

            if (provider == null)
            {
                return "Patient: " + patient.FullName;
            }

            return patient.FullName + " (Provider: " + provider.FullName + ")";
        }

        /// <summary>
        /// Without a patient record, the sender's Direct address is used in the description.
        /// Otherwise the text begins with the patient's name, and address, birth date and MRN are
        /// added only when present, each with its own label.
        /// </summary>
        private string GetDisclosureDescription(ObjectContext objectContext, Guid patientUid, string fromDirectMailAddress)
        {
            Person patient = new PersonFactory(objectContext).FindObject(patientUid);

            if (patient == null)
            {
                return "Disclosed by Patient to Provider: " + fromDirectMailAddress;
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Patient:  " + patient.FullName);

                if (patient.Address1 != null)
                {
                    sb.Append(" Address: " + patient.Address1.AddressString);
                }

                if (patient.Birthdate != null)
                {
                    sb.Append(" DOB: " + patient.Birthdate.ToShortDateString());
                }
                if ((patient.PatientPerson != null) &&
                    (patient.PatientPerson.MedicalRecordNumber != null))
                {
                    sb.Append(" MRN: " + patient.PatientPerson.MedicalRecordNumber);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// There are three possible results: null for Guid.Empty, an empty string when no reason
        /// with that uid is found, and otherwise the reason's Name.
        /// </summary>
        private string GetDisclosureReason(ObjectContext objectContext, Guid disclosureReasonUid)
        {
            if (disclosureReasonUid == Guid.Empty)
            {
                return null;
            }

            ListDisclosureReason reason = new ListDisclosureReasonFactory(objectContext).FindObject(disclosureReasonUid);

            if (reason == null)
            {
                return string.Empty;
            }
            return reason.Name;
        }
    }
}
